/*
 * Contract for creating an Excel file, which returns a string and has a settable Cancel flag.
 */
namespace RenriNex.ValreRix.Basismodul
{
  public interface IExcelExporter
  {
    string CreateExcelFile();

    bool Cancel { get; set; }
  }
}
