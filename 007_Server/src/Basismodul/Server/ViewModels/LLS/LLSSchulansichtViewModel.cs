/*
 * Page view model for editing the school's LLS ID and lending fee. The workflow attributes add
 * page, save and save-footer handling around it. Both text boxes bind directly to the context's
 * Schule. Editing depends on the user's AclLlsStammdatenVerwalten flag.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Basismodul.Workflows.Api;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.ComponentModel;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow("LlsVerwalten")]
    [DisplayName("Leihen und Lernen Saar - Schulstammdaten")]
    public class LLSSchulansichtViewModel : BasisItemViewModel
    {
        readonly Schule schule;

        public LLSSchulansichtViewModel(ViewModel owner)
            : base(owner, owner.Resolve<BasisItemContext>().Schule)
        {
            // Model is the Schule taken from BasisItemContext in the base call, so this cast
            // always gets that entity.
            schule = (Schule)Model;

            var user = Resolve<UserSessionState>().User;

            var itemType = this.schule.Context.GetItemType(typeof(Schule));
            // The maximum length comes from the LLS_Schule_ID metadata member, so the text box
            // cannot accept more characters than that member allows.
            var metaMember = itemType.FindMember("LLS_Schule_ID");

            // The ID box is read-only unless the flag is exactly true. The fee box below uses
            // IsEnabled with the same test.
            LLS_Schule_ID = new StringTextBoxModel(this)
            {
                MaxLength = metaMember.MaxLength,
                IsReadOnly = user.AclLlsStammdatenVerwalten != true
            };
            LLS_Schule_ID.BindValue().ToSource(schule, x => x.LLS_Schule_ID);

            LLSLeihentgelt = new NullableCurrencyTextBoxModel(this)
            {
                IsEnabled = user.AclLlsStammdatenVerwalten == true
            };
            LLSLeihentgelt.BindValue().ToSource(schule, x => x.LLSLeihentgelt);
        }

        public StringTextBoxModel LLS_Schule_ID { get; private set; }

        public NullableCurrencyTextBoxModel LLSLeihentgelt { get; private set; }
    }
}
