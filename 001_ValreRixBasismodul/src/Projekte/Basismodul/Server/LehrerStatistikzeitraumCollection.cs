/*
 * The indexer builds a new LehrerStatistikzeitraum for the requested school year on each access
 * and caches nothing.
 */
namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerStatistikzeitraumCollection
	{
		private readonly Lehrer lehrer;

		public LehrerStatistikzeitraumCollection(Lehrer lehrer)
		{
			this.lehrer = lehrer;
		}

		public LehrerStatistikzeitraum this[int schuljahr] => new LehrerStatistikzeitraum(lehrer, schuljahr);
	}
}
