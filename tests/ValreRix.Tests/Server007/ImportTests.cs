using System.IO;
using System.Linq;
using System.Text;
using GenericParsing;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using Ude;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    public class ImportTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly BasismodulDatenbank db;
        private readonly ItemPersistenceService<BasisItemContext> service;

        public ImportTests(BasismodulDatenbank db)
        {
            this.db = db;
            this.service = BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, db.SchuleId).CreatePersistenceService();
        }

        [Fact]
        public void CsvInWindows1252WirdErkanntZugeordnetUndEingelesen()
        {
            // Three rows: a valid one, one with the impossible date 31.02., and one with empty
            // names; the umlauts give the detector non-ASCII bytes to judge.
            var csv = "BZPnam;BZPvor;BZPgeb;BZPgor\r\nGrünberg;Jürgen;03.05.2018;Saarbrücken\r\nWeiß;Käthe;31.02.2018;Völklingen\r\n;;01.01.2018;Ohnename\r\n";
            var bytes = Encoding.GetEncoding(1252).GetBytes(csv);

            // as ImportFileChooserViewModel reads the file: Ude detects the encoding, GenericParsing reads the table
            var detector = new CharsetDetector();
            detector.Feed(bytes, 0, bytes.Length);
            detector.DataEnd();
            // Encoding.GetEncoding throws on a null name, so this assertion reports a failed
            // detection plainly.
            Assert.NotNull(detector.Charset);
            System.Data.DataTable table;
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.GetEncoding(detector.Charset)))
            using (var parser = new GenericParserAdapter(reader) { ColumnDelimiter = ';', FirstRowHasHeader = true })
            {
                table = parser.GetDataTable();
            }

            var importContext = new ImportSchülerContext(db.Service, service.CreateContext(null)) { Table = table };
            importContext.UpdateColumnMapping();
            importContext.UpdateDataMappings();
            // Rows[1] is Käthe's row with 31.02.2018.
            var zeile2 = table.Rows[1];
            Assert.NotNull(importContext.GetCellError(zeile2, "BZPgeb", "Schüler.Geburtsdatum")); // 31.02. is no date
            Assert.Null(importContext.GetCellError(table.Rows[0], "BZPgeb", "Schüler.Geburtsdatum"));

            using (var context = service.CreateContext(null))
            {
                importContext.Import(context);
                context.Save();
            }
            using (var context = service.CreateContext(null))
            using (var tx = context.BeginTransaction())
            {
                var jürgen = tx.Query<Schüler>().Single(s => s.Name == "Grünberg");
                Assert.Equal("Jürgen", jürgen.Vorname);
                Assert.Equal(new System.DateTime(2018, 5, 3), jürgen.Geburtsdatum);
                Assert.Equal("Saarbrücken", jürgen.Geburtsort);
                var käthe = tx.Query<Schüler>().Single(s => s.Name == "Weiß");
                // The bad date does not drop the row; Käthe is imported with no birth date.
                Assert.Null(käthe.Geburtsdatum);
                Assert.True(tx.Query<SchülerBewegung>().All(bew => bew.IsImportiert == true));
                Assert.DoesNotContain(tx.Query<Schüler>().ToList(), s => s.Geburtsort == "Ohnename"); // a row without names is not imported
            }
        }
    }
}
