using System;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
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
        public ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(int? mandantId = null)
            => BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, mandantId);
        public bool SaveToVorgegebene => false;

        [Fact]
        public void EigenesFormularWirdGespeichertUndGelistet()
        {
            var args = new FormularClientEditorArgs { MandantId = db.SchuleId, Definition = "SchülerBewegung", Name = "Elternbrief" };
            Assert.DoesNotContain(service.GetEigeneFormulare(args), info => info.Name == "Elternbrief");

            service.PutFormular(args, new Formular("SchülerBewegung", new byte[] { 1, 2, 3 }, ".rtf"));

            Assert.Contains(service.GetEigeneFormulare(args), info => info.Name == "Elternbrief");
        }

        [Fact]
        public void FensterzustandBisZumSchließen()
        {
            var fenster = Guid.NewGuid();
            Guid? geschlossen = null;
            service.WindowClosed += (sender, e) => geschlossen = e.Guid;
            var state = new FormularClientEditorWindowState { Error = "kein Word" };

            service.SetState(fenster, state);
            Assert.Same(state, service.GetWindowState(fenster));

            service.CloseWindow(fenster);
            Assert.Null(service.GetWindowState(fenster));
            Assert.Equal(fenster, geschlossen);
        }
    }
}
