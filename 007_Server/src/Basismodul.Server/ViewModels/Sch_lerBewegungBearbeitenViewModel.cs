/*
 * Maps the list permissions for exporting and editing to the user's student export and edit flags.
 * Comparing with true means a flag that is null or false denies the permission.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Vereinfachung für Zugriffsbeschränkungen
    /// </summary>
    public class SchülerBewegungListenAcl : ListenAcl
    {
        private readonly User user;

        public SchülerBewegungListenAcl(User user)
        {
            this.user = user;
        }

        public override bool AclExportieren
        {
            get
            {
                return this.user.AclSchuelerExportieren == true;
            }
        }

        public override bool AclAendern
        {
            get
            {
                return this.user.AclSchuelerAendern == true;
            }
        }
    }
}
