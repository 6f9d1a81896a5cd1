/*
 * View models for a guardian shown inside a student's record. ErzbPersonDetailViewModel binds four
 * nullable check boxes to flags on the Schüler, each found by a property name the caller passes,
 * so one class can serve different guardian slots. Under read-only access all four boxes are
 * disabled. It wraps the person in an ErzbPersonViewModel. That model's go-to command opens
 * ElternansichtViewModel, and its link is hidden when the resolved ViewModelMode is NoLinks.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class ErzbPersonDetailViewModel : ViewViewModel
    {
        readonly Schüler schüler;
        readonly ErzbPerson erzbPerson;
        readonly NullableBoolCheckBoxModel isErziehungsberechtigt;
        readonly NullableBoolCheckBoxModel hatAufenthaltsbestimmungsrecht;
        readonly NullableBoolCheckBoxModel isAnschreiben;
        readonly NullableBoolCheckBoxModel isZahlungspflichtig;

        public ErzbPersonDetailViewModel(ViewModel owner,
            Schüler schüler,
            ErzbPerson erzbPerson,
            string propertyNameIsErziehungsberechtigt,
            string propertyNameIsAnschreiben,
            string propertyNameHatAufenthaltsbestimmungsrecht,
            string propertyNameIsZahlungspflichtig) : base(owner)
        {
            this.schüler = schüler;
            this.erzbPerson = erzbPerson;

            // Read once at construction; the boxes keep the state chosen here.
            bool readOnly = Resolve<ViewModelProperties>().Access == ViewModelAccess.ReadOnly;

            isErziehungsberechtigt = new NullableBoolCheckBoxModel(this);
            // The flag is stored on the student, not the person, and is located by the string
            // passed in.
            isErziehungsberechtigt.BindValue().ToSource(schüler, propertyNameIsErziehungsberechtigt);
            if (readOnly)
                isErziehungsberechtigt.IsEnabled = false;

            hatAufenthaltsbestimmungsrecht = new NullableBoolCheckBoxModel(this);
            hatAufenthaltsbestimmungsrecht.BindValue().ToSource(schüler, propertyNameHatAufenthaltsbestimmungsrecht);
            if (readOnly)
                hatAufenthaltsbestimmungsrecht.IsEnabled = false;

            isAnschreiben = new NullableBoolCheckBoxModel(this);
            isAnschreiben.BindValue().ToSource(schüler, propertyNameIsAnschreiben);
            if (readOnly)
                isAnschreiben.IsEnabled = false;

            isZahlungspflichtig = new NullableBoolCheckBoxModel(this);
            isZahlungspflichtig.BindValue().ToSource(schüler, propertyNameIsZahlungspflichtig);
            if (readOnly)
                isZahlungspflichtig.IsEnabled = false;
        }

        public ICommand CommandGoTo =>
            Store.GetCommand(() => CommandGoTo,
            () =>
            {
                // Delegates to the wrapped person's command, so both routes open the same guardian
                // page.
                ErzbPerson.CommandGoTo.Execute(null);
            });

        public ErzbPersonViewModel ErzbPerson =>
            Store.GetConst(() => ErzbPerson,
                () =>
                {
                    var person = new ErzbPersonViewModel(this, erzbPerson);
                    return person;
                });

        public NullableBoolCheckBoxModel IsErziehungsberechtigt => isErziehungsberechtigt;

        public NullableBoolCheckBoxModel HatAufenthaltsbestimmungsrecht => hatAufenthaltsbestimmungsrecht;

        public NullableBoolCheckBoxModel IsAnschreiben => isAnschreiben;

        public NullableBoolCheckBoxModel IsZahlungspflichtig => isZahlungspflichtig;

        public User User => Resolve<UserSessionState>().User;
    }



    [ModelType(typeof(ErzbPerson))]
    public class ErzbPersonViewModel : PersonViewModel
    {
        private readonly ErzbPerson erzbPerson;

        public ErzbPersonViewModel(ViewModel owner, ErzbPerson erzbPerson) : base(owner, erzbPerson)
        {
            this.erzbPerson = erzbPerson;
        }

        /// <summary>
        /// The reference built here is what ElternansichtViewModel loads, through the fetcher named
        /// on that class.
        /// </summary>
        public ICommand CommandGoTo =>Store.GetCommand(() => CommandGoTo,
            () => { NavigationContext.BrowseTo<ElternansichtViewModel>(new ItemReferenceArgs(erzbPerson)); });

        public Visibility VisibilityGoTo
        {
            get
            {
                // NoLinks is registered by NotfallSchüleransichtViewModel; any other mode keeps
                // the link visible.
                if (Resolve<ViewModelMode>() == ViewModelMode.NoLinks)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
    }
}
