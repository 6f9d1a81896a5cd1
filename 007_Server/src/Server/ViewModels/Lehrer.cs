/*
 * Presents a Lehrer entity to the view on top of the shared person view model. It adds the
 * teacher's qualification lists sorted by Id, navigation to the teacher's movement view, and
 * access to the previous movement. The constructor ties the entity's PreviousBewegung to this
 * model's change notification. That keeps the command that creates a previous movement and the
 * PreviousBewegung property in step without either calling the other.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(Lehrer))]
    public class LehrerViewModel : PersonViewModel
    {
        private readonly Lehrer lehrer;

        public LehrerViewModel(ViewModel owner, Lehrer lehrer)
            : base(owner, lehrer)
        {
            this.lehrer = lehrer;
            // Whenever the entity's PreviousBewegung changes, listeners are told to re-read this
            // model's PreviousBewegung. Without this the view would keep its old value, because
            // the getter only calls Create when read and raises nothing itself.
            this.BindAction(() => this.RaisePropertyChanged(() => this.PreviousBewegung)).ToSource(lehrer, x => x.PreviousBewegung);
        }

        /// <summary>
        /// Visible only while the resolved ViewModelMode is Neu; every other mode collapses the
        /// element.
        /// </summary>
        public Visibility VisibilityNeu
        {
            get
            {
                if (this.Resolve<ViewModelMode>() != ViewModelMode.Neu)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public ICommand CommandGoTo
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandGoTo, () =>
                {
                    // Opens the movement view with a reference to lehrer.Bewegung, not to the
                    // teacher itself, using this model's own NavigationContext.
                    NavigationContextHelper.BrowseTo<LehrerBewegungansichtViewModel>(this.NavigationContext, new ItemReferenceArgs(lehrer.Bewegung));
                });
            }
        }

        public ViewModelCollection Lehrämter
        {
            get
            {
                // Teaching offices are listed in ascending Id order; the two qualification lists
                // below follow the same pattern with the same trailing arguments.
                return this.Store.GetConst(() => this.Lehrämter, () => new ViewModelCollection<LehramtEntity>(this, lehrer.Lehrämter, lehrämter =>
                    from l in lehrämter
                    orderby l.Id
                    select l), null, true);
            }
        }

        public ViewModelCollection Lehrbefähigungen
        {
            get
            {
                return this.Store.GetConst(() => this.Lehrbefähigungen, () => new ViewModelCollection<LehrbefaehigungEntity>(this, lehrer.Lehrbefähigungen, lehrbefähigungen =>
                    from l in lehrbefähigungen
                    orderby l.Id
                    select l), null, true);
            }
        }

        public ViewModelCollection Unterrichtsbefähigungen
        {
            get
            {
                return this.Store.GetConst<ViewModelCollection>(() => this.Unterrichtsbefähigungen, () => new ViewModelCollection<UnterrichtsbefaehigungEntity>(this, lehrer.Unterrichtsbefähigungen, ubefähigungen =>
                    from u in ubefähigungen
                    orderby u.Id
                    select u), null, true);
            }
        }

        public ICommand CommandCreatePreviousBewegung
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandCreatePreviousBewegung, () =>
                {
                    // Only changes the entity. If this sets lehrer.PreviousBewegung, the view
                    // learns of it through the binding made in the constructor.
                    lehrer.CreatePreviousBewegung();
                });
            }
        }

        public object PreviousBewegung
        {
            get
            {
                return this.Create(lehrer.PreviousBewegung);
            }
        }

        public PreviousAnwesenheitenViewModel PreviousAnwesenheiten
        {
            get
            {
                // Receives the whole teacher entity rather than a single movement.
                return this.Store.GetConst(() => this.PreviousAnwesenheiten, () => new PreviousAnwesenheitenViewModel(this, lehrer));
            }
        }
    }
}
