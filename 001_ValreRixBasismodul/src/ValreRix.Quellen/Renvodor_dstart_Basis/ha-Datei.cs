/*
 * File reference exposing a read-only path and name.
 */
namespace RenriNex.ValreRix.Basismodul
{
  public interface IFile
  {
    string Path { get;}
    string Name { get;}
  }
}
