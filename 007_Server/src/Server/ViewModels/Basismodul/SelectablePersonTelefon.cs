/*
 * Wraps one PersonTelefon as a checkable row whose Selected flag starts true, so every affected
 * number is selected by default. Changing Selected first raises SelectedChanged and then
 * PropertyChanged. TelefonDialogViewModel uses SelectedChanged to refresh its select-all state.
 */
using System;
using System.ComponentModel;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SelectablePersonTelefon : INotifyPropertyChanged
    {
        private readonly PersonTelefon personTelefon;
        private bool selected;

        public SelectablePersonTelefon(PersonTelefon personTelefon)
        {
            this.personTelefon = personTelefon;
            selected = true;
        }

        public event EventHandler SelectedChanged;

        [Remote]
        public Person Person
        {
            get { return personTelefon.Person; }
        }

        #region Selected

        [Remote]
        public bool Selected
        {
            get { return selected; }
            set
            {
                // Both events fire on every assignment, even when the value does not change.
                selected = value;
                if(SelectedChanged != null) { SelectedChanged(this, EventArgs.Empty); }
                SafeHelper.InvokeSafe(PropertyChanged, this, new PropertyChangedEventArgs("Selected"));
            }
        }

        #endregion

        #region BetroffeneTelefonnummer

        [Remote]
        public string BetroffeneTelefonnummer
        {
            get { return personTelefon.TelefonMember.DisplayName; }
        }

        /// <summary>
        /// This exposes the member itself rather than its display name, because its Name is the key
        /// TelefonDialogViewModel.CommitChanges uses to write the new number.
        /// </summary>
        public IItemMember BetroffeneTelefonnummerMember
        {
            get { return personTelefon.TelefonMember; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
