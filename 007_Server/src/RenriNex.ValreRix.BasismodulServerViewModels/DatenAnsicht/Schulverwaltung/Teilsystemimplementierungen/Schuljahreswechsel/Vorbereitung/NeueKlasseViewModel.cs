/*
 * Creates a new Klasse. After construction, deferred through Delay, it asks for the parallel
 * identifier and shows the new class as Content in a KlassenansichtViewModel. Saves go to the
 * BasisItemContext resolved in the constructor. The combined commands save first, then either open
 * the new pupil workflow for this class or start the next class.
 */
using System;
using System.Windows.Input;

using RenriNex.ValreRix.Platform;

using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class NeueKlasseViewModel : ContentViewModel
    {
        private readonly BasisItemContext context;

        public NeueKlasseViewModel(ViewModel owner) : base(owner)
        {
            this.context = this.Resolve<BasisItemContext>();

            this.RegisterInstance(ViewModelMode.Neu);

            // Es kann sein, dass hier im Ctor ein DetailView geöffnet wird, daher → verzögern
            Delay(() =>
                {
                    KlassenParallelkennungDialogModel dialog = new KlassenParallelkennungDialogModel(this);
                    Resolve<IDialogService>().ShowDialog(dialog);

                    this.Content = new KlassenansichtViewModel(this, CreateNewKlasse(dialog.Parallelkennung.Value));
                }
            );
        }

        #region Commands

        public ICommand CommandClose
        {
            get { return this.Store.GetCommand(() => this.CommandClose, () => this.Resolve<INavigationService>().BrowseBack()); }
        }

        public ICommand CommandSave
        {
            get { return this.Store.GetCommand(() => this.CommandSave, () => this.context.Save()); }
        }

        public ICommand CommandSaveAndNewSchüler
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandSaveAndNewSchüler, () =>
                    {
                        this.context.Save();

                        // Content is cast to KlassenansichtViewModel, so this command relies on
                        // the deferred step having already set it.
                        Klasse klasse = ((KlassenansichtViewModel)this.Content).Klasse;
                        NavigationContextHelper.BrowseTo<NeuerSchülerWorkflow>(this.Resolve<INavigationService>(), new ItemReferenceArgs(klasse));
                    }
                );
            }
        }

        public ICommand CommandSaveAndNew
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandSaveAndNew, () =>
                    {
                        // Saving first stores the previous class before a fresh one replaces
                        // Content.
                        this.context.Save();

                        KlassenParallelkennungDialogModel dialog = new KlassenParallelkennungDialogModel(this);
                        Resolve<IDialogService>().ShowDialog(dialog);

                        this.Content = new KlassenansichtViewModel(this, CreateNewKlasse(dialog.Parallelkennung.Value));
                    }
                );
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Creates the class in the shared context. The stage is always Klasse05; only the parallel
        /// identifier comes from the caller.
        /// </summary>
        private Klasse CreateNewKlasse(String parallelkennung)
        {
            Klasse klasse = this.context.Create<Klasse>();
            klasse.Stufe = Klassenstufe.Klasse05;
            klasse.Parallelkennung = parallelkennung;

            return klasse;
        }
        #endregion
    }
}
