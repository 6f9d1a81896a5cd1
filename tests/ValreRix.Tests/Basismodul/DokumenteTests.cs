using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    [Collection("Basismodul")]
    public class DokumenteTests
    {
        private readonly BasismodulDatenbank db;
        private readonly FileSystemService fileSystemService = new FileSystemService();

        public DokumenteTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        [Fact]
        public void FormulareWerdenInDerDatenbankUndAlsFsdocGespeichert()
        {
            // A unique folder name per run keeps runs apart in the shared forms directory.
            var ordner = "Test-" + Guid.NewGuid().ToString("N");
            var ordnerPfad = Path.Combine(fileSystemService.SystemFormulareDirectory, ordner);
            Directory.CreateDirectory(ordnerPfad);
            try
            {
                var daten = new byte[] { 80, 75, 3, 4, 42 };
                using (var service = new FormularStorageService(null, db.Service, fileSystemService, ordner))
                {
                    // With true the form goes to the file storage, with false to the database. The
                    // name contains ':' and '?', yet it is read back unchanged below.
                    service.Save(new FormularId(true, "Brief: Eltern?"), new Formular("Schüler", daten, ".docx"));
                    service.Save(new FormularId(false, "Elternbrief"), new Formular("Schüler", daten, ".docx"));
                }

                // A second service reads back what the first saved, so the data comes from storage
                // and not from the first instance.
                using (var service = new FormularStorageService(null, db.Service, fileSystemService, ordner))
                {
                    Assert.Equal("Brief: Eltern?", service.FileStorage.DokumentInfos.Single().Name);
                    // Exactly one .fsdoc file is written: the one for the form saved with true.
                    Assert.Single(Directory.GetFiles(ordnerPfad, "*.fsdoc"));
                    Assert.True(service.DBStorage.Exists("Elternbrief"));
                    foreach (var formular in new[] { service.Load(new FormularId(true, "Brief: Eltern?")), service.Load(new FormularId(false, "Elternbrief")) })
                    {
                        Assert.Equal("Schüler", formular.Definition);
                        Assert.Equal(daten, formular.Daten);
                        Assert.Equal(Formular.CurrentFormularFormatVersion, formular.Version);
                    }
                    // A ".doc" form is refused with NotSupportedException.
                    Assert.Throws<NotSupportedException>(() => service.Save(new FormularId(true, "Alt"), new Formular("Schüler", daten, ".doc")));
                }
            }
            finally
            {
                Directory.Delete(ordnerPfad, true);
            }
        }

        [Fact]
        public void ListenlayoutsWerdenGespeichertUndGeladen()
        {
            var ordner = "Test-" + Guid.NewGuid().ToString("N");
            // The layout saved with true creates the folder under SystemListenlayoutsDirectory,
            // which finally removes.
            using (var service = new ListenlayoutStorageService(null, db.Service, fileSystemService, ordner))
            {
                // Before anything is saved, the default id has no name and Load(null) still gives
                // a layout.
                Assert.Equal(string.Empty, service.GetDefaultId().Name);
                Assert.NotNull(service.Load(null));
                service.Save(new ListenlayoutId(false, "Meine Liste"), new Listenlayout { ListenTitel = "Klassenliste" });
                service.Save(new ListenlayoutId(true, "Aktuelle Schüler"), new Listenlayout { ListenTitel = "Alle" });
            }

            try
            {
                using (var service = new ListenlayoutStorageService(null, db.Service, fileSystemService, ordner))
                {
                    Assert.Equal("Klassenliste", service.Load(new ListenlayoutId(false, "Meine Liste")).ListenTitel);
                    // Once a system layout exists, the default id is a system one and loads that
                    // layout ("Alle").
                    Assert.True(service.GetDefaultId().IsSystem);
                    Assert.Equal("Alle", service.Load(service.GetDefaultId()).ListenTitel);
                }
            }
            finally
            {
                Directory.Delete(Path.Combine(fileSystemService.SystemListenlayoutsDirectory, ordner), true);
            }
        }

        [Fact]
        public void ExcelExportSchreibtDieWerteInEineKopieDerVorlage()
        {
            var workbook = new ExportExcelWorkbook { FileName = "Bedarfsmeldung.xlsx", OutputFileName = "Bedarfsmeldung.xlsx" };
            var sheet = new ExportExcelSheet("Anlage 1a");
            sheet.Add("C9", "12");
            // Row 27, column 2 is cell B27.
            sheet.Add(27, 2, "Becker");
            workbook.Sheets.Add(sheet);
            // The template has no sheet of this name, yet export still succeeds.
            workbook.Sheets.Add(new ExportExcelSheet("Gibt es nicht"));

            var log = new System.Collections.Generic.List<string>();
            var datei = workbook.CreateExporter(log.Add, fileSystemService.DatenDirectory).CreateExcelFile();

            using (var excel = new XLWorkbook(datei))
            {
                // The value "12" given as text lands in the cell as a number.
                Assert.Equal(12, excel.Worksheet("Anlage 1a").Cell("C9").Value.GetNumber());
                Assert.Equal("Becker", excel.Worksheet("Anlage 1a").Cell("B27").Value.GetText());
                // A cell the export does not touch keeps the template's text, which shows the file
                // is a copy of the template.
                Assert.Equal("Schule", excel.Worksheet("Anlage1").Cell("B4").Value.GetText());
            }
            // The log names the cells written.
            Assert.Contains(log, l => l.Contains("C9"));
            // This removes the folder the exporter created for the file.
            Directory.Delete(Path.GetDirectoryName(datei), true);
        }
    }
}
