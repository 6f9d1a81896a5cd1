/*
 * Dialog that asks for a parallel class identifier in a single text box; OK and Cancel only pass
 * through to the base dialog.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class KlassenParallelkennungDialogModel : DialogModel
    {
        readonly StringTextBoxModel parallelkennung;
        public KlassenParallelkennungDialogModel(ViewModel owner) : base(owner)
        {
            parallelkennung = new StringTextBoxModel(this);

            // Callers read the entry through Parallelkennung.
            parallelkennung.MaxLength = 30;
        }

        public StringTextBoxModel Parallelkennung => parallelkennung;
        protected override void OnOk()
        {
            base.OnOk();
        }

        protected override void OnCancel()
        {
            base.OnCancel();
        }
    }
}
