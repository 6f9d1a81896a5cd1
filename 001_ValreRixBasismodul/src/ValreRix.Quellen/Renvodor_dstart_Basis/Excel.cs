/*
 * Names the output file and creates an exporter from a log callback and a data directory.
 */
using System;

using GenericParsing;

namespace RenriNex.ValreRix.Basismodul
{
  public interface IExportExcelWorkbook
  {
    string OutputFileName { get;}

    IExcelExporter CreateExporter(Action<string> logAction, string datenDir);
  }
}
