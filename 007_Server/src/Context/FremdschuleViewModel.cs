/*
 * Wraps one Fremdschule as a row of the overview. It counts the school's pupils on each read by
 * scanning the Schüler set that the owner passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.ViewModels;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class FremdschuleViewModel: BasismodulViewModel
    {
        private readonly IEnumerable<Schüler> schülers;

        public FremdschuleViewModel(ViewModel owner, Fremdschule fremdschule, IEnumerable<Schüler> schülers): base(owner, fremdschule)
        {
            Fremdschule = fremdschule;
            this.schülers = schülers;
        }

        public Fremdschule Fremdschule { get; }

        public int SchülerCount => schülers.Count(s => s.WeiterfuehrendeSchule == Fremdschule);

        public ICommand CommandDelete => Store.GetCommand(() => CommandDelete, () =>
        {
            // After a Yes, the entity's Deleted event also reaches the overview, whose handler
            // removes this row from its list.
            if (Resolve<IDialogService>().ShowMessageBox("Wollen Sie die Schule zum Löschen markieren?\nDiese wird beim nächsten Speichern gelöscht.",
                "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Fremdschule.Delete();
            }
        });
    }
}
