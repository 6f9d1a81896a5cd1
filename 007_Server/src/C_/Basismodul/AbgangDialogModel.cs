/*
 * Dialog model for the Abgang dialog that holds one editable date. The constructor keeps the state
 * info and school year it is given, and the date lives in the inherited Store.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Validation;
using RenriNex.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;


namespace RenriNex.ValreRix.Basismodul
{
    public class AbgangDialogModel : DialogModel
    {
        private readonly BundeslandInfo bundeslandInfo;
        private readonly int schuljahr;

        public AbgangDialogModel(ViewModel owner, BundeslandInfo bundeslandInfo, int schuljahr) :
            base(owner)
        {
            this.bundeslandInfo = bundeslandInfo;
            this.schuljahr = schuljahr;
        }

        /// <summary>
        /// Stored in the Store under this property's expression. AbgangLinkModel fills it before
        /// showing the dialog and reads it back after a true result.
        /// </summary>
        public DateTime Datum
        {
            get => Store.Get(() => Datum);
            set => Store.Set(() => Datum, value);
        }

    }
}
