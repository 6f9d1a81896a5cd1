/*
 * One saved pairing of a source value with a target id.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
	public class ImportSourceTargetMappingItem
	{
		[Remote(Fetch = true)]
		public string Source { get; set; }
		
		[Remote(Fetch = true)]
		public string Target { get; set; }
	}
}
