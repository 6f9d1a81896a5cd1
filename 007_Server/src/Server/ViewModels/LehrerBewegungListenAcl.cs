/*
 * Allows export for every user, and allows changes only when the user's AclLehrerAendern is true;
 * null or false denies.
 */
namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerBewegungListenAcl : ListenAcl
	{
		private readonly User user;

		public LehrerBewegungListenAcl(User user)
		{
			this.user = user;
		}

		public override bool AclExportieren => true;

		public override bool AclAendern => user.AclLehrerAendern == true;
	}
}
