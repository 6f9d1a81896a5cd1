/*
 * Backs up to and restores from a named file, makes automatic backups with an optional suffix, and
 * lists the existing automatic backups.
 */
using System.Collections.Generic;
using Ionic.Zip;

namespace RenriNex.ValreRix.Basismodul
{
  public interface IBackupService
  {
    void Backup(string filename);
    void Restore(string filename);
    void Autobackup(string suffix=null);
    void AutoBackupUnique();
    IEnumerable<string> GetAutoBackups();
  }
}
