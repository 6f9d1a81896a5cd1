/*
 * Builds the workbook for the "Bedarfsmeldung" Excel export. All the work happens in the
 * constructor, so creating an instance already queries the database. It writes school header
 * cells, then reads the current year's pupil movements inside a read-committed transaction.
 * Applicants are split into three disjoint groups: zuzüge, zugänge and neuaufnahme. Counts and
 * name lists from these groups go into fixed cells on the sheets "Anlage 1a", "1b", "1c" and
 * "Anlage2". Callers read the finished sheets through Workbook.
 */
using System;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
  public class BedarfsmeldungContext
  {
    /// <summary>
    /// Filled completely by the constructor; the sheets are added in the order they are built.
    /// </summary>
    public ExportExcelWorkbook Workbook { get; } = new ExportExcelWorkbook();

    public BedarfsmeldungContext(BasisItemContext context)
    {
      Workbook.FileName = "Bedarfsmeldung.xlsx";
      Workbook.OutputFileName = "Bedarfsmeldung.xlsx";

      ExportExcelSheet sheet = new ExportExcelSheet("Anlage1");
      sheet.Add("C4", context.Schule.Schulname);
      sheet.Add("C5", (context.Schule.Rektor as Person)?.NameVorname);
      sheet.Add("C7", DateTime.Now.ToShortDateString());
      Workbook.Sheets.Add(sheet);

      using(var ta = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
      {
        // LaufendesSchuljahr must be set, otherwise .Value throws. The next two years are derived
        // from it, e.g. 10 gives 11 and 12.
        int aktuellesSchuljahr = context.Schule.LaufendesSchuljahr!.Value;
        int nächstesSchuljahr = context.Schule.LaufendesSchuljahr!.Value + 1;
        int übernächstesSchuljahr = context.Schule.LaufendesSchuljahr!.Value + 2;

        // The first ToList runs the query; the class filter then runs in memory. Movements without
        // a class are kept, and so are classes whose IsNichtFürStatistik is null or false.
        var bewegungen = ta.Query<SchülerBewegung>().WhereAktuellesSchuljahr().WhereAktuell().ToList().Where(s => s.Klasse==null || s.Klasse.IsNichtFürStatistik!=true).ToList();
        var bewerber = bewegungen.Where(bew=> bew.Klassenstufe== Klassenstufe.Bewerber).ToArray();
        // Zuzug means the applicant movement is the pupil's only movement and ZuzugVon is set.
        var zuzüge = bewerber.Where(bew => bew.Schüler.SchülerBewegungen.Count == 1 && bew.Schüler.ZuzugVon != null).ToArray();
        // Excluding zuzüge keeps the groups disjoint. A pupil with both ZuzugVon and a
        // Neuzugangsart counts only as a Zuzug, and Neuzugangsart Id "0" is treated like none.
        var zugänge = bewerber.Where(bew => bew.Schüler.SchülerBewegungen.Count == 1 && bew.Schüler.Neuzugangsart != null && bew.Schüler.Neuzugangsart?.Id!="0" && !zuzüge.Contains(bew)).ToArray();
        // The remainder, so zuzüge, zugänge and neuaufnahme together cover every applicant exactly
        // once.
        var neuaufnahme = bewerber.Where(b => !zugänge.Contains(b) && !zuzüge.Contains(b)).ToArray();

        // Grouped by the year the pupil becomes schoolbound. With a current year of 10,
        // schulpflicht1 is year 11, schulpflicht2 is year 12 and schulpflicht0 is 10 or earlier;
        // later years fall into no group.
        var schulpflicht2 = neuaufnahme.Where(bew => bew.Schüler.GetPflichtSchuljahr() == übernächstesSchuljahr).ToArray();
        var schulpflicht1 = neuaufnahme.Where(bew => bew.Schüler.GetPflichtSchuljahr() == nächstesSchuljahr).ToArray();
        var schulpflicht0 = neuaufnahme.Where(bew => bew.Schüler.GetPflichtSchuljahr() <= aktuellesSchuljahr).ToArray();
        // A subset of schulpflicht1: those pupils with a first deferral recorded.
        var rückstellung = neuaufnahme.Where(bew => bew.Schüler.GetPflichtSchuljahr() == nächstesSchuljahr && bew.Schüler.ErsteZurückstellung != null).ToArray();

        sheet = new ExportExcelSheet("Anlage 1a");
        sheet.Add("C9", schulpflicht1.Count().ToString());
        sheet.Add("C10", schulpflicht2.Count().ToString());
        sheet.Add("C14", schulpflicht0.Count().ToString());
        // C16 stays empty unless the school is of type Teilgebundener.
        if (context.Schule.FgtsTyp == FgtsTyp.Teilgebundener)
          sheet.Add("C16", zugänge.Count().ToString());
        sheet.Add("C17", zuzüge.Count().ToString());
        sheet.Add("C21", rückstellung.Count().ToString());
        Workbook.Sheets.Add(sheet);

        sheet = new ExportExcelSheet("Anlage 1b");
        // Names are listed from row 27 downward, one row per Zuzug, with surname in column 2 and
        // first name in column 3.
        for (int i = 0; i < zuzüge.Length; i++)
        {
          var b = zuzüge[i];
          sheet.Add(27 + i, 2, b.Schüler.Name);
          sheet.Add(27 + i, 3, b.Schüler.Vorname);
        }
        if (context.Schule.FgtsTyp == FgtsTyp.Teilgebundener)
        {
          // The zugänge list starts at row 45. Column 5 or column 6 gets a "1", depending on
          // whether an entry date at this school is present.
          for (int i = 0; i < zugänge.Length; i++)
          {
            var b = zugänge[i];
            sheet.Add(45 + i, 2, b.Schüler.Name);
            sheet.Add(45 + i, 3, b.Schüler.Vorname);
            if (b.Schüler.EintrittHiesigeSchule.HasValue)
              sheet.Add(45 + i, 5, "1");
            else
              sheet.Add(45 + i, 6, "1");
          }
        }
        Workbook.Sheets.Add(sheet);

        sheet = new ExportExcelSheet("Anlage 1c");
        // The deferred pupils are listed from row 10 downward.
        for (int i = 0; i < rückstellung.Length; i++)
        {
          var b = rückstellung[i];
          sheet.Add(10 + i, 2, b.Schüler.Name);
          sheet.Add(10 + i, 3, b.Schüler.Vorname);
        }
        Workbook.Sheets.Add(sheet);

        sheet = new ExportExcelSheet("Anlage2");
        // Drawn from all applicants, not only neuaufnahme. It keeps those due now or earlier, plus
        // anyone never deferred.
        var bestand1 = bewerber.Where(bew => bew.Schüler.GetPflichtSchuljahr() <= aktuellesSchuljahr || bew.Schüler.ErsteZurückstellung == null).ToArray();
        sheet.Add("D14", bestand1.Count().ToString());
        sheet.Add("E14", bestand1.Count(bew => bew.Schüler.Konfession?.Id == "1").ToString());
        sheet.Add("F14", bestand1.Count(bew => bew.Schüler.Konfession?.Id == "2").ToString());
        sheet.Add("H14", bestand1.Count(bew => bew.Schüler.Konfession?.Id != "1" && bew.Schüler.Konfession?.Id != "2" && bew.TeilnReligion?.Id == "1").ToString());
        sheet.Add("I14", bestand1.Count(bew => bew.Schüler.Konfession?.Id != "1" && bew.Schüler.Konfession?.Id != "2" && bew.TeilnReligion?.Id == "2").ToString());
        sheet.Add("M14", bestand1.Count(bew => bew.FGTS == true).ToString());
        sheet.Add("N14", bestand1.Count(bew => bew.FGTS == true).ToString());
        sheet.Add("O14", bestand1.Count(bew => bew.Sprachförderung == true).ToString());
        // Class stages 1 to 3 each get a block starting at row 17 + stage index × 7, so stage 1
        // starts at row 17, stage 2 at row 24 and stage 3 at row 31.
        for (int indexStufe = 0; indexStufe < 3; indexStufe++)
        {
          // Sorting by Parallelkennung before GroupBy sets the group order, because LINQ groups
          // appear in order of their first element. Each group is one class object.
          var klassen = bewegungen.Where(bew => bew.Klassenstufe == indexStufe + 1 && bew.Klasse != null).OrderBy(bew => bew.Klasse.Parallelkennung).GroupBy(bew => bew.Klasse).Select(g => g.ToArray()).ToArray();
          for (int i = 0; i < klassen.Count(); i++)
          {
            var klasse = klassen[i];
            sheet.Add(17+indexStufe*7+i, 3, "H");
            sheet.Add(17 + indexStufe * 7 + i, 4, klasse.WhereAktuell().Count().ToString());
            sheet.Add(17 + indexStufe * 7 + i, 5, klasse.WhereAktuell().Count(bew => bew.Schüler.Konfession?.Id == "1").ToString());
            sheet.Add(17 + indexStufe * 7 + i, 6, klasse.WhereAktuell().Count(bew => bew.Schüler.Konfession?.Id == "2").ToString());
            sheet.Add(17 + indexStufe * 7 + i, 8, klasse.WhereAktuell().Count(bew => bew.Schüler.Konfession?.Id != "1" && bew.Schüler.Konfession?.Id != "2" && bew.TeilnReligion?.Id == "1").ToString());
            sheet.Add(17 + indexStufe * 7 + i, 9, klasse.WhereAktuell().Count(bew => bew.Schüler.Konfession?.Id != "1" && bew.Schüler.Konfession?.Id != "2" && bew.TeilnReligion?.Id == "2").ToString());
            sheet.Add(17 + indexStufe * 7 + i, 13, klasse.WhereAktuell().Count(bew => bew.FGTS == true).ToString());
            sheet.Add(17 + indexStufe * 7 + i, 14, klasse.WhereAktuell().Count(bew => bew.FGTS == true).ToString());
            sheet.Add(17 + indexStufe * 7 + i, 15, klasse.WhereAktuell().Count(bew => bew.Sprachförderung == true).ToString());
          }
        }
        // Exactly one of F57 and H57 is marked, chosen by FgtsTyp.
        if (context.Schule.FgtsTyp == FgtsTyp.Teilgebundener)
          sheet.Add("F57", "1");
        else
          sheet.Add("H57", "1");
        Workbook.Sheets.Add(sheet);
      }
    }
  }
}
