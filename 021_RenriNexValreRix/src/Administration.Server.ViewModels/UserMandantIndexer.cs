/*
 * Exposes one property per school, named "Mandant" plus the school's Id, whose value is a
 * UserMandantSelectable for the given user. Every such name is also reported as a remote property
 * and a fetch path. The dictionary keys are built the same way as the names passed to the base, so
 * each name resolves; two schools with the same Id would make ToDictionary throw.
 */
using System.Collections.Generic;
using System.Linq;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Administration
{
	public class UserMandantIndexer : IndexerObject, IRemoteHint, IRemoteFetchHint
	{
		private readonly User user;
		private readonly Dictionary<string, UserMandantSelectable> mandantSelectables;

		public UserMandantIndexer(User user, IEnumerable<Schule> mandanten)
			: base(mandanten.Select(m => $"Mandant{m.Id}").ToArray())
		{
			this.user = user;
			this.mandantSelectables =
				(from mandant in mandanten select new UserMandantSelectable(mandant, user)).ToDictionary(m => "Mandant" + m.Mandant.Id);
		}

		public override object this[string propertyName]
		{
			get { return this.mandantSelectables[propertyName]; }
			// Assignments are ignored; changes go through the returned object's Checked property.
			set { }
		}

		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.AddRange(this.PropertyNames);
		}

		public void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
		{
			remoteProperties.AddRange(this.PropertyNames);
		}
	}
}
