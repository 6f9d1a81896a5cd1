/*
 * View model for an Adresse that exposes its phone numbers as control models fetched from the
 * Store. Each of the three phone controls is passed, through a callback, to
 * TelefonTextBoxWatcher.WatchTelefon together with this view model and the whole address.
 */
using RenriNex.Bind;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(Adresse))]
    public class AdresseViewModel : BasismodulViewModel
    {
        private readonly Adresse adresse;

        public AdresseViewModel(ViewModel owner, Adresse adresse) :
            base(owner, adresse)
        {
            this.adresse = adresse;
        }

        /// <summary>
        /// Built from the same TelefonPrivat value as the property below, but without the watcher
        /// callback, and typed as ViewModelBase.
        /// </summary>
        public ViewModelBase Telefon => Store.GetDefault(() => Telefon, () => adresse.TelefonPrivat);

        /// <summary>
        /// The lambda receives the control model for this property. The watcher gets the whole
        /// address, not only this one number.
        /// </summary>
        public CommonControlModel TelefonPrivat =>
            Store.GetDefault(() => TelefonPrivat, () => adresse.TelefonPrivat,
                textBox => TelefonTextBoxWatcher.WatchTelefon(textBox, this, adresse));

        public CommonControlModel TelefonGeschaeftlich =>
            Store.GetDefault(() => TelefonGeschaeftlich, () => adresse.TelefonGeschaeftlich,
                textBox => TelefonTextBoxWatcher.WatchTelefon(textBox, this, adresse));

        public CommonControlModel Mobiltelefon =>
            Store.GetDefault(() => Mobiltelefon, () => adresse.Mobiltelefon,
                textBox => TelefonTextBoxWatcher.WatchTelefon(textBox, this, adresse));
    }
}
