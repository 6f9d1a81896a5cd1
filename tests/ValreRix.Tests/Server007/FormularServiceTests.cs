using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using ValreRix.Tests.Dokumente;
using Xunit;

namespace ValreRix.Tests.Server007
{
    public class FormularServiceTests : IClassFixture<BasismodulDatenbank>, IConfigurationService, IFormularOptions
    {
        private readonly BasismodulDatenbank db;
        private readonly FormularService service;

        public FormularServiceTests(BasismodulDatenbank db)
        {
            this.db = db;
            service = new FormularService(this, this);
        }

        // what the server's configuration service (003) hands the FormularService: the tenant's database
        public FileSystemService FileSystemService { get; } = new FileSystemService();
        public IBackupService BackupService => null;
        // an RLP install: the pupil rules (Einschulung, IsAusländer, ...) are RLP's, and SyreRixInvis(RLP) hides the latter from the forms
        public ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(int? mandantId = null)
        {
            // The Stammdaten file is read fresh on every call, and Bundesland is overwritten after
            // deserializing, whatever the file says.
            using (var reader = new StreamReader(FileSystemService.StammdatenFile))
            {
                var stammdaten = (Stammdaten)new XmlSerializer(typeof(Stammdaten)).Deserialize(reader);
                stammdaten.Bundesland = Bundesland.RLP;
                return new BasisItemPersistenceServiceFactory(db.ConnectionDescription, new BasisItemContextParam(stammdaten, mandantId));
            }
        }
        /// <summary>
        /// With this false, PutFormular is expected to store the form among the school's own ones,
        /// which the first test checks through GetEigeneFormulare.
        /// </summary>
        public bool SaveToVorgegebene => false;

        [Fact]
        public void EigenesFormularWirdGespeichertUndGelistet()
        {
            var args = new FormularClientEditorArgs { MandantId = db.SchuleId, Definition = "SchülerBewegung", Name = "Elternbrief" };
            // Asserting absence first ties the later Contains to PutFormular rather than to rows
            // left in the shared fixture database.
            Assert.DoesNotContain(service.GetEigeneFormulare(args), info => info.Name == "Elternbrief");

            service.PutFormular(args, new Formular("SchülerBewegung", new byte[] { 1, 2, 3 }, ".rtf"));

            Assert.Contains(service.GetEigeneFormulare(args), info => info.Name == "Elternbrief");
        }

        /// <summary>Mia Brandt (1st year, her movement's id returned), the school's letterhead pictures and the shipped system Briefbogen (Daten/Formulare/Schule/Briefbogen.fsdoc).</summary>
        internal string SchülerMitBriefbogen()
        {
            // Instance is static, so it stays set for every later test in the same process.
            RichEditorAbstractionLayer.Instance = new DxRichEditorAbstractionLayer(); // as Program.Main sets it
            using (var context = CreatePersistenceServiceFactory(db.SchuleId).CreatePersistenceService().CreateContext())
            {
                context.Schule.LoadBriefkopf(new MemoryStream(new byte[] { 1, 2 }));
                context.Schule.LoadFusszeile(new MemoryStream(new byte[] { 3 }));
                var bewegung = Server007Daten.NeuerSchüler(context, "Brandt", "Mia");
                // No Klasse is assigned, so the class level is set directly.
                bewegung.KlassenstufeWennKlasseNull = Klassenstufe.Eins;
                context.Save();
                return bewegung.Id.ToString();
            }
        }

        internal static Formular Elternbrief() => new Formular(SchülerBewegungFormularDefinition.Name,
            FormularDokumentTests.Dokument("Liebe Eltern von {Empfänger.Schüler.Vorname} {Empfänger.Schüler.Name}", "{Context.Schule.Schulname} {Context.Schule.SchuljahrPlus1}"), ".docx");

        [Fact]
        public void FormularMitDenDatenEinesSchülersHolenUndAnhängen()
        {
            var id = SchülerMitBriefbogen();
            var args = new FormularClientEditorArgs { MandantId = db.SchuleId, Definition = SchülerBewegungFormularDefinition.Name, Name = "Brief an Mia", EmpfängerIds = id };
            service.PutFormular(args, Elternbrief());

            var data = service.GetFormular(args);
            // Headers and the one data row are paired by position into "field=value"; Single fails
            // unless exactly one recipient row comes back.
            var werte = data.DataSource.Headers.Zip(data.DataSource.Cells.Single(), (feld, wert) => feld + "=" + wert).ToArray();
            Assert.Contains("Empfänger.Schüler.Vorname=Mia", werte);
            Assert.Contains("Context.Schule.SchuljahrPlus1=2025/2026", werte);
            // The image field's value is a key into DictImagesBytes; Split('=')[1] takes the part
            // after the first '=' and assumes the key itself has no '='.
            Assert.Equal(new byte[] { 1, 2 }, data.DataSource.DictImagesBytes[werte.Single(w => w.StartsWith("Context.Schule.Briefkopf=")).Split('=')[1]]);

            service.AttachFormular(args, data.Formular);
            using (var context = CreatePersistenceServiceFactory(db.SchuleId).CreatePersistenceService().CreateContext())
            using (var tx = context.BeginTransaction())
            {
                // Code page 28591 (ISO-8859-1) maps each byte to one char, so the PDF bytes can be
                // searched as text.
                var pdf = Encoding.GetEncoding(28591).GetString(tx.Query<Anhang>().Single(a => a.Titel == "Brief an Mia").FileSource);
                // The Tj operators carry the merged footer and salutation, showing the fields were
                // filled before rendering.
                Assert.Contains("(Grundschule am Bach 2025/2026) Tj T*\n(Liebe Eltern von Mia Brandt) Tj", pdf);
            }
        }
    }
}
