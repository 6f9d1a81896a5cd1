/*
 * Read-only core address: street, postal code, town and district.
 */
namespace RenriNex.ValreRix.Basismodul
{
  public interface IAdresseKern
  {
    string Strasse { get;}
    string PLZ { get;}
    string Ort { get;}
    string Ortsteil { get;}
  }
}
