/*
 * Address lookup contract that narrows step by step. It offers towns, districts by town or street,
 * streets by district, postal codes by street, house number and district, and the school district
 * for a full address.
 */
using System.Collections.Generic;


namespace RenriNex.ValreRix.Basismodul
{
  public interface IAdressdatenbank
  {
    IEnumerable<string> GetOrtsteileByStrasse(string strasseOhneHausnummer);
    IEnumerable<string> GetOrtsteileByOrt(string ort);
    IEnumerable<string> GetPlzsByStrasseAndHausnummerAndOrtsteil(string strasseOhneHausnummer, string hausnummer, string ortsteil);
    string GetSchulbezirkByAdresse(string strasseOhneHausnummer, string hausnummer, string ortsteil);
    string GetOrtByOrtsteil(string value);
    IEnumerable<string> GetOrte();
    IEnumerable<string> GetStrasseByOrtsteil(string ortsteil);
  }
}
