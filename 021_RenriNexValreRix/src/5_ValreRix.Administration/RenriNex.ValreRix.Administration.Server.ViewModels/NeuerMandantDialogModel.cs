/*
 * Registers a new school from a name and a serial. The serial must first pass LicenseKey.IsValid;
 * then a Schule is created in a fresh context. During a serializable save, duplicate serials are
 * rejected and an activation request is sent to the license server. On success the school is added
 * to the caller's collection and the dialog closes; a duplicate, a network error or an invalid
 * serial shows a message and leaves the dialog open.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.Licensing;
using RenriNex.ViewModels;
using RenriNex.WebHelper;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace RenriNex.ValreRix.Administration
{
    public class NeuerMandantDialogModel : DialogModel
    {
        /// <summary>
        /// Owned by the caller; a new school is added to it only after a successful save, so bound
        /// lists update at once.
        /// </summary>
        private readonly ObservableCollection<Schule> mandanten;

        public NeuerMandantDialogModel(ViewModel owner, ObservableCollection<Schule> mandanten)
            : base(owner)
        {
            this.mandanten = mandanten;
        }

        public StringTextBoxModel TextBoxSchulname
        {
            // GetConst builds the text box once and then returns the same instance.
            get { return Store.GetConst(() => TextBoxSchulname, () => new StringTextBoxModel(this)); }
        }

        public StringTextBoxModel TextBoxSerial
        {
            get { return Store.GetConst(() => TextBoxSerial, () => new StringTextBoxModel(this)); }
        }

        protected override void OnOk()
        {
            // An invalid key is rejected before any context is created or any request is sent.
            if (LicenseKey.IsValid(TextBoxSerial.Value))
            {
                using (var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext())
                {
                    try
                    {
                        var schule = context.Create<Schule>();
                        schule.Schulname = TextBoxSchulname.Value;
                        schule.Serial = TextBoxSerial.Value;
                        schule.Guid = Guid.NewGuid();
                        schule.DbCreationDate = DateTime.Now;
                        // The new school is marked as waiting for activation.
                        schule.IsActivationPending = true;

                        context.Save(tx =>
                        {
                            // The duplicate check runs inside the save callback under Serializable
                            // isolation; a match throws CancelException, which is shown below as
                            // the duplicate message.
                            if (tx.Query<Schule>().Any(s => s.Serial == schule.Serial))
                            {
                                throw new CancelException();
                            }
                            // The request is sent before the save finishes, so a WebException
                            // aborts the save and is shown as a transmission error.
                            // ActivationEmailRetryCount is cleared only after the request
                            // succeeded.
                            SendLizenzRequest(schule);
                            schule.ActivationEmailRetryCount = null;
                        },
                        System.Data.IsolationLevel.Serializable);
                        
                        mandanten.Add(schule);
                        Resolve<IDialogService>().ShowMessageBox("Die Aktivierungsanfrage wurde erfolgreich übermittelt.", "Bestätigung", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
                        base.OnOk();
                    }
                    catch (CancelException)
                    {
                        Resolve<IDialogService>().ShowMessageBox($"Eine Schule mit dieser Seriennummer wurde bereits angelegt.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                    }
                    catch (System.Net.WebException e)
                    {
                        Resolve<IDialogService>().ShowMessageBox($"Die Aktivierungsanfrage konnte nicht übermittelt werden.\n{e.Message}", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);

                    }
                }
            }
            else
            {
                Resolve<IDialogService>().ShowMessageBox("Die Seriennummer ist ungültig. Bitte geben Sie die Seriennummer exakt so ein wie angegeben.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
            }
        }

        /// <summary>
        /// Builds the request URI relative to Schule.UriLicenseBase, with the serial and guid
        /// passed through Uri.EscapeDataString (a serial "A B" becomes "A%20B"). The response body
        /// is never read; success only means that GetResponse did not throw.
        /// </summary>
        internal static void SendLizenzRequest(Schule schule)
        {
            var requestUriBase = Schule.UriLicenseBase;
            var request = WebRequestFactory.CreateWebRequest(new Uri(requestUriBase, string.Format("sendlicinfo.php?serial={0}&guid={1}", Uri.EscapeDataString(schule.Serial), Uri.EscapeDataString(schule.Guid.ToString()))));
            using (var response = request.GetResponse())
            {
            }
        }
    }
}
