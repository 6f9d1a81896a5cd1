/*
 * Dialog model that lists persons whose phone numbers are affected and writes one new number into
 * every row left selected. The constructor wraps each PersonTelefon in a SelectablePersonTelefon
 * and forwards each row's SelectedChanged as SelectedAllChanged, so the select-all state stays
 * current. CommitChanges applies telefonNew to the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class TelefonDialogViewModel : DialogModel
    {
        private readonly IEnumerable<SelectablePersonTelefon> selectablePersonTelefons;
        private readonly string telefonNew;

        public TelefonDialogViewModel(ViewModel owner, IEnumerable<PersonTelefon> personTelefons, string telefonNew)
            : base(owner)
        {
            this.telefonNew = telefonNew;
            // ToArray fixes the wrappers once. Without it, each enumeration of Select would build
            // new rows, dropping their Selected state and the handlers attached below.
            this.selectablePersonTelefons = personTelefons.Select(personTelefon => new SelectablePersonTelefon(personTelefon)).ToArray();

            foreach(SelectablePersonTelefon selectablePersonTelefon in this.selectablePersonTelefons)
            {
                selectablePersonTelefon.SelectedChanged += (sender, e) =>
                {
                    if(SelectedAllChanged != null) { SelectedAllChanged(this, EventArgs.Empty); }
                };
            }
        }

        public IEnumerable<SelectablePersonTelefon> SelectablePersonTelefons
        {
            get { return selectablePersonTelefons; }
        }

        public event EventHandler SelectedAllChanged;

        public bool SelectedAll
        {
            get
            {
                // All returns true for an empty list, so a dialog with no rows reports everything
                // selected.
                return selectablePersonTelefons.All(selectablePersonTelefon => selectablePersonTelefon.Selected);
            }
            set
            {
                // Each row assignment already fires SelectedAllChanged through its forwarded
                // handler, and one more event follows the loop; with three rows that makes four
                // events.
                foreach(SelectablePersonTelefon selectablePersonTelefon in selectablePersonTelefons)
                {
                    selectablePersonTelefon.Selected = value;
                }
                if(SelectedAllChanged != null) { SelectedAllChanged(this, EventArgs.Empty); }
            }
        }

        internal void CommitChanges()
        {
            foreach(SelectablePersonTelefon selectablePersonTelefon in selectablePersonTelefons)
            {
                if(selectablePersonTelefon.Selected)
                {
                    // The member's Name is the indexer key on the person's address, so the new
                    // number goes into the same field the affected number came from.
                    selectablePersonTelefon.Person.Adresse[selectablePersonTelefon.BetroffeneTelefonnummerMember.Name] = telefonNew;
                }
            }
        }
    }
}
