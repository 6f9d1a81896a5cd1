/*
 * Builds a page titled "Formulare" that holds two form-selection views, one for the
 * "SchülerBewegung" definition and one for "LehrerBewegung". Each view is created on first access
 * and cached. The page is reached through the ACL, item-context and page workflows under the
 * "FormulareDrucken" right.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.ComponentModel;

namespace RenriNex.ValreRix.Basismodul
{
    [WorkflowAttribute(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>))]
    [AclWorkflowAttribute("FormulareDrucken")]
    [DisplayName("Formulare")]
    public class FormularAuswahlViewModel : ViewViewModel
    {
        public FormularAuswahlViewModel(ViewModel owner)
            : base(owner)
        {
        }

        public FormularAuswahlCoreViewModel SchülerFormulare
        {
            get
            {
                return Store.GetConst(() => SchülerFormulare, () => new FormularAuswahlCoreViewModel(this, "SchülerBewegung", null));
            }
        }

        public FormularAuswahlCoreViewModel LehrerBewegungFormulare
        {
            get
            {
                return Store.GetConst(() => LehrerBewegungFormulare, () => new FormularAuswahlCoreViewModel(this, "LehrerBewegung", null));
            }
        }
    }
}
