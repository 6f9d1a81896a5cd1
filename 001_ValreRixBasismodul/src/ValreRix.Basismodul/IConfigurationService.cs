/*
 * Exposes the file system and backup services, and builds persistence factories, optionally for a
 * given mandantId.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
  public interface IConfigurationService
  {
    FileSystemService FileSystemService { get; }
    IBackupService BackupService { get; }
    ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(int? mandantId=null);
  }
}
