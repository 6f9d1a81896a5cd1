/*
 * Drives the class assignment screen for one Klassenstufe. The constructor builds a list of
 * groups: first the pupils without a class, then one group per existing Klasse sorted by
 * Bezeichnung. It then selects the first group. Pupil movements are moved by taking the selected
 * group's selection and handing it to the target group's ToKlasse, which rewrites each movement's
 * Klasse and raises notifications. New classes are created through a dialog and appended as
 * groups. Saving goes through the shared BasisItemContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class KlasseneinteilungAnsichtViewModel : ViewViewModel, IRemoteFetchHint
    {
        #region Fields

        private readonly Klasseneinteilung klasseneinteilung;

        #endregion Fields

        #region Konstruktoren

        public KlasseneinteilungAnsichtViewModel(ViewModel owner, Klasseneinteilung klasseneinteilung)
            : base(owner)
        {
            this.klasseneinteilung = klasseneinteilung;

            // A class is created only when the dialog is confirmed. It takes this
            // Klasseneinteilung's stage and the chosen parallel identifier, is registered with the
            // Klasseneinteilung and opened in its own view. Its group is appended at the end of
            // the list, not in Bezeichnung order.
            CommandNeu = new RelayCommand(p =>
            {
                KlassenParallelkennungDialogModel dialog = new KlassenParallelkennungDialogModel(this);
                Boolean? result = Resolve<IDialogService>().ShowDialog(dialog);

                if (result == true)
                {
                    Klasse klasse = Resolve<BasisItemContext>().Create<Klasse>();
                    klasse.Stufe = klasseneinteilung.Klassenstufe;
                    klasse.Parallelkennung = dialog.Parallelkennung.Value;

                    klasseneinteilung.AddKlasse(klasse);

                    NavigationContextHelper.BrowseTo<KlassenansichtViewModel>(Resolve<INavigationService>(), new ItemReferenceArgs(klasse));

                    this.Gruppen.Add(new Klassengruppe(klasse));
                }
            });
            // The group decides whether deletion happens: the base class does nothing, and a class
            // group deletes only an empty class. The group is taken out of the list either way.
            // The selection is then reset to whichever group is now first, or to null if the list
            // is empty.
            CommandDelete = new RelayCommand(p =>
            {
                if (p is Gruppe gruppe)
                {
                    gruppe.Delete();
                    this.Gruppen.Remove(gruppe);
                    this.SelectedGruppen.Clear();
                    this.SelectedGruppen.Add(this.Gruppen.FirstOrDefault());
                }
            });

            // The group of pupils without a class goes in before the sorted class groups, so it
            // sits at index 0 and is the one selected at start.
            this.Gruppen.Add(new Klassenlosengruppe(klasseneinteilung));
            foreach (Klasse klasse in klasseneinteilung.Klassen.OrderBy(k => k.Bezeichnung))
                this.Gruppen.Add(new Klassengruppe(klasse));

            this.SelectedGruppen.Add(this.Gruppen.FirstOrDefault());

            CommandToKlasse = new RelayCommand(p =>
            {
                if (p is Gruppe gruppe && this.SelectedGruppe != null)
                {
                    // The selection is copied before ClearSelection empties that same collection;
                    // without the copy, ToKlasse would receive nothing. The target group raises
                    // its own notifications inside ToKlasse, so only the source group is refreshed
                    // here.
                    SchülerBewegung[] bewegungen = this.SelectedGruppe.SelectedSchülerBewegungen.ToArray();

                    this.SelectedGruppe.ClearSelection();
                    gruppe.ToKlasse(bewegungen);

                    this.SelectedGruppe.RaiseSchülerBewegungenChanged();
                }
            });

            CommandClose = new RelayCommand(p => this.Resolve<INavigationService>().BrowseBack());

            CommandSave = new RelayCommand(p => this.Resolve<BasisItemContext>().Save());

            // SelectedGruppe is the first entry of SelectedGruppen, so every change to that
            // collection announces it.
            this.SelectedGruppen.CollectionChanged += (sender, e) => this.RaisePropertyChanged(() => this.SelectedGruppe);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Registers the fetch paths for each group's Bezeichnung and Foto in Gruppen.
        /// </summary>
        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            remoteFetchPaths.Add("Gruppen?[].Bezeichnung");
            remoteFetchPaths.Add("Gruppen?[].Foto");
        }

        [Remote(Fetch = true)]
        public String Klassenstufe => this.klasseneinteilung.Klassenstufe.ToString();

        [Remote(Fetch = true)]
        public ICommand CommandNeu { get; }

        [Remote(Fetch = true)]
        public ICommand CommandDelete { get; }

        public ObservableCollection<Gruppe> Gruppen { get; } = new ObservableCollection<Gruppe>();

        [Remote(Fetch = true)]
        public ObservableCollection<Gruppe> SelectedGruppen { get; } = new ObservableCollection<Gruppe>();

        /// <summary>
        /// Null when nothing is selected; CommandToKlasse then does nothing.
        /// </summary>
        private Gruppe SelectedGruppe => this.SelectedGruppen.FirstOrDefault();

        [Remote(Fetch = true)]
        public ICommand CommandToKlasse { get; }

        [Remote(Fetch = true)]
        public ICommand CommandClose { get; }

        [Remote(Fetch = true)]
        public ICommand CommandSave { get; }

        #endregion
        
        #region Inner Classes

        /// <summary>
        /// The common shape of one column of the screen. Subclasses supply the label and the
        /// movements, and the counts are computed from those movements on every read.
        /// </summary>
        public abstract class Gruppe : System.ComponentModel.INotifyPropertyChanged
        {
            [Remote(Fetch = true)]
            public abstract String Bezeichnung { get; }

            [Remote(Fetch = true)]
            public virtual Picture Foto { get; }

            [Remote(Fetch = true)]
            public virtual String Gruppenleiter { get; }

            [Remote(Fetch = true)]
            public abstract SchülerBewegung[] SchülerBewegungen { get; }

            [Remote(Fetch = true)]
            public ObservableCollection<SchülerBewegung> SelectedSchülerBewegungen { get; } = new ObservableCollection<SchülerBewegung>();

            [Remote(Fetch = true)]
            public int Count => this.SchülerBewegungen.Count();

            /// <summary>
            /// Pupils whose Geschlecht is neither Female nor Male are included in Count but in
            /// neither of these two figures.
            /// </summary>
            [Remote(Fetch = true)]
            public int CountFemale => this.SchülerBewegungen.Where(bew => bew.Person.Geschlecht == Gender.Female).Count();

            [Remote(Fetch = true)]
            public int CountMale => this.SchülerBewegungen.Where(bew => bew.Person.Geschlecht == Gender.Male).Count();

            [Remote(Fetch = true)]
            public virtual Boolean CanDelete => false;

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void Delete()
            { }

            protected void RaisePropertyChanged(String propName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }

            /// <summary>
            /// The counts and CanDelete have no setters and are all derived from SchülerBewegungen,
            /// so after a move all of them are announced together.
            /// </summary>
            public void RaiseSchülerBewegungenChanged()
            {
                this.RaisePropertyChanged(nameof(this.SchülerBewegungen));
                this.RaisePropertyChanged(nameof(this.Count));
                this.RaisePropertyChanged(nameof(this.CountFemale));
                this.RaisePropertyChanged(nameof(this.CountMale));

                this.RaisePropertyChanged(nameof(this.CanDelete));
            }

            public void ClearSelection()
            {
                this.SelectedSchülerBewegungen.Clear();
            }

            /// <summary>
            /// Does nothing in the base class; each subclass defines what moving movements into it
            /// means.
            /// </summary>
            public virtual void ToKlasse(IEnumerable<SchülerBewegung> schülerBewegungen)
            { }
        }

        public class Klassengruppe : Gruppe
        {
            private readonly Klasse klasse;

            public Klassengruppe(Klasse klasse)
            {
                this.klasse = klasse;
            }

            public override String Bezeichnung => this.klasse.Bezeichnung;

            public override Picture Foto => this.klasse.Klassenlehrer?.Foto;

            public override String Gruppenleiter => this.klasse.Klassenlehrer?.VornameName;

            /// <summary>
            /// A new sorted array, by surname and then first name, is built on each read, so every
            /// count property sorts again.
            /// </summary>
            public override SchülerBewegung[] SchülerBewegungen =>
                this.klasse.SchülerBewegungenAktuell.OrderBy(bew => bew.Schüler.Name).ThenBy(bew => bew.Schüler.Vorname).ToArray();

            /// <summary>
            /// A class can be deleted only while it has no current movements: 0 movements gives
            /// true, 1 gives false.
            /// </summary>
            public override Boolean CanDelete => this.klasse.SchülerBewegungenAktuell.Count == 0;

            public override void Delete()
            {
                if (this.CanDelete)
                    this.klasse.Delete();
            }

            /// <summary>
            /// Each movement is removed from its previous class's list, pointed at this class and
            /// added to this class's full list. This group's own selection is cleared first.
            /// </summary>
            public override void ToKlasse(IEnumerable<SchülerBewegung> schülerBewegungen)
            {
                this.ClearSelection();

                foreach (SchülerBewegung bewegung in schülerBewegungen)
                {
                    if (bewegung.Klasse != null)
                        bewegung.Klasse.SchülerBewegungenAlle.Remove(bewegung);

                    bewegung.Klasse = klasse;
                    this.klasse.SchülerBewegungenAlle.Add(bewegung);
                }

                this.RaiseSchülerBewegungenChanged();
            }
        }

        public class Klassenlosengruppe : Gruppe
        {
            private readonly Klasseneinteilung klasseneinteilung;

            public Klassenlosengruppe(Klasseneinteilung klasseneinteilung)
            {
                this.klasseneinteilung = klasseneinteilung;
            }

            public override String Bezeichnung => "Klassenlose";

            public override SchülerBewegung[] SchülerBewegungen =>
                this.klasseneinteilung.KlassenloseSchülerBewegungenAktuell.OrderBy(bew => bew.Schüler.Name)
                                                                    .ThenBy(bew => bew.Schüler.Vorname).ToArray();

            /// <summary>
            /// Moving here only detaches each movement from its class and sets Klasse to null.
            /// Nothing is added on this side, because this group reads its list from the
            /// Klasseneinteilung.
            /// </summary>
            public override void ToKlasse(IEnumerable<SchülerBewegung> schülerBewegungen)
            {
                this.ClearSelection();

                foreach (SchülerBewegung bewegung in schülerBewegungen)
                {
                    if (bewegung.Klasse != null)
                        bewegung.Klasse.SchülerBewegungenAlle.Remove(bewegung);

                    bewegung.Klasse = null;
                }

                this.RaiseSchülerBewegungenChanged();
            }
        }

        #endregion
    }
}
