/*
 * Presents whether a user is assigned to one school as a remotely fetchable Checked flag. Setting
 * it updates both sides of the link, user.Mandanten and the school's Users, and does nothing when
 * the value already matches.
 */
using System.Linq;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Administration
{
	public class UserMandantSelectable
	{
		private readonly Schule mandant;
		private readonly User user;

		public UserMandantSelectable(Schule mandant, User user)
		{
			this.mandant = mandant;
			this.user = user;
		}

		[Remote(Fetch = true)]
		public bool Checked
		{
			get { return this.user.Mandanten.Contains(this.Mandant); }
			set
			{
				if (value != this.Checked)
				{
					if (value)
					{
						this.user.Mandanten.Add(this.Mandant);
						this.Mandant.Users.Add(this.user);
					}
					else
					{
						this.user.Mandanten.Remove(this.Mandant);
						this.Mandant.Users.Remove(this.user);
					}
				}
			}
		}

		public Schule Mandant
		{
			get { return this.mandant; }
		}
	}
}
