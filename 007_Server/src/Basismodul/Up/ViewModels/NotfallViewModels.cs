/*
 * Emergency pages wired into one workflow: search current-year student records, show one student's
 * emergency data, and list an audit log. Opening the workflow, each search and each student view
 * create a NotfallProtokolleintrag with the current time and save the context at once. The log
 * page reads these entries newest first. The workflow redirects the normal
 * SchülerBewegungansichtViewModel node to NotfallSchüleransichtViewModel, so opening a search hit
 * lands on the emergency view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class NotfallSuchergebnisViewModel : ViewViewModel
    {
        private readonly List<SchülerBewegungViewModel> schülerBewegungen = new List<SchülerBewegungViewModel>();

        public IEnumerable<SchülerBewegungViewModel> SchülerBewegungen => schülerBewegungen;

        public NotfallSuchergebnisViewModel(ViewModel owner, SucheWorkflowArgs args) : base(owner)
        {
            var context = Resolve<BasisItemContext>();
            using (var tx = context.BeginTransaction())
            {
                schülerBewegungen.Clear();
                // Lower-cased surname or first name must contain args.Q, and Q is used as given,
                // so the query 'mül' matches 'Müller'. ToList runs the query inside the
                // transaction, with class, student address and photo fetched, before the wrappers
                // are built.
                schülerBewegungen.AddRange(
                    tx.QuerySchülerBewegungenAktuellDesSchuljahres()
                        .Where(r => r.Schüler.Name.ToLower().Contains(args.Q) || r.Schüler.Vorname.ToLower().Contains(args.Q))
                        .Fetch(r => r.Klasse)
                        .Fetch(r => r.Schüler).ThenFetch(s => s.Adresse)
                        .Fetch(r => r.Schüler).ThenFetch(s => s.FotoBitmap)
                        .ToList()
                        .Select(bew => new SchülerBewegungViewModel(this, bew))
                    );
            }

            // Written through the context after the transaction is disposed and saved at once,
            // even when nothing matched.
            var eintrag = context.Create<NotfallProtokolleintrag>();
            eintrag.CreationTime = DateTime.Now;
            eintrag.Aktion = $"Suche: {args.Q}";
            context.Save();

            // With exactly one hit the list is skipped and the student opens directly, which the
            // workflow redirects to NotfallSchüleransichtViewModel.
            if (schülerBewegungen.Count == 1)
            {
                Resolve<INavigationService>().BrowseTo<SchülerBewegungansichtViewModel>(new ItemReferenceArgs(schülerBewegungen[0].Bewegung));
            }
        }

        public ICommand CommandBrowseBack =>
            Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());
    }



    public class NotfallSchüleransichtViewModel : ViewViewModel
    {
        public NotfallSchüleransichtViewModel(ViewModel owner, ItemReferenceArgs args) : base(owner)
        {
            // Registered first, so nested models that resolve ViewModelMode, such as
            // ErzbPersonViewModel, see NoLinks and hide their go-to link.
            RegisterInstance(ViewModelMode.NoLinks);

            var context = Resolve<BasisItemContext>();
            var eintrag = context.Create<NotfallProtokolleintrag>();
            eintrag.CreationTime = DateTime.Now;
            // Reading SchülerBewegung here triggers its creation and the data load before the log
            // entry is saved.
            eintrag.Aktion = $"Anzeige Notfalldaten für: {SchülerBewegung.Schüler.Model}";
            context.Save();
        }

        public SchülerBewegungansichtViewModel SchülerBewegung =>
            Store.GetConst(() => SchülerBewegung,
                () =>
                {
                    var context = Resolve<BasisItemContext>();
                    var reference = Resolve<ItemReferenceArgs>().GetReference();
                    using (var tx = context.BeginTransaction())
                    {
                        var bewegung = tx.GetItem<SchülerBewegung>(reference);
                        // The result is not used; the query runs for its Fetch clauses, loading
                        // health insurer and both parents' address and photo for this student in
                        // the same transaction. First throws if the student is not found.
                        tx.Query<Schüler>()
                            .Where(s => s.Id == bewegung.Schüler.Id)
                            .Fetch(s => s.Krankenkasse)
                            .Fetch(s => s.Mutter).ThenFetch(e => e.Adresse)
                            .Fetch(s => s.Mutter).ThenFetch(e => e.FotoBitmap)
                            .Fetch(s => s.Vater).ThenFetch(e => e.Adresse)
                            .Fetch(s => s.Vater).ThenFetch(e => e.FotoBitmap)
                            .First();
                        return new SchülerBewegungansichtViewModel(this, bewegung, ViewModelMode.Teil);
                    }
                });

        public ICommand CommandBrowseBack =>
            Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());
    }



    public class NotfallProtokollansichtViewModel : ViewViewModel
    {
        public NotfallProtokollansichtViewModel(ViewModel owner) : base(owner)
        {
        }

        public IEnumerable Protokolleinträge =>
            Store.GetViewModel(() => Protokolleinträge,
                () =>
                {
                    var context = Resolve<BasisItemContext>();
                    using (var tx = context.BeginTransaction())
                    {
                        // The whole log is materialised inside the transaction, newest first.
                        var eintraege = tx.Query<NotfallProtokolleintrag>().OrderByDescending(e => e.CreationTime).ToList();
                        return eintraege;
                    }
                });

        public ICommand CommandBrowseBack =>
            Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());
    }



    [Workflow(typeof(ItemContextWorkflow<>))]
    public class NotfallWorkflow : GraphWorkflow
    {
        private readonly BasisItemContext context;
        public Schüler Schüler { get; set; }


        public NotfallWorkflow(ViewModel owner) : base(owner, null)
        {
            context = Resolve<BasisItemContext>();

            var eintrag = context.Create<NotfallProtokolleintrag>();
            eintrag.CreationTime = DateTime.Now;
            eintrag.Aktion = "Notfallansicht geöffnet";
            context.Save();

            // Nodes are registered before Start, and NotfallansichtViewModel is the first page
            // shown.
            AddNode<NotfallansichtViewModel>();
            AddNode<NotfallProtokollansichtViewModel>();
            AddNode<NotfallSuchergebnisViewModel>();
            AddNodeRedirected<SchülerBewegungansichtViewModel, NotfallSchüleransichtViewModel>();
            Start<NotfallansichtViewModel>();
        }
    }
}
