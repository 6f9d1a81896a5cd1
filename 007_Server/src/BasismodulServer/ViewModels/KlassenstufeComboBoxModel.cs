/*
 * Offers a fixed combo-box choice of five Klassenstufe values, from Bewerber through Vier.
 */
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class KlassenstufeComboBoxModel : ComboBoxModel
	{
		private readonly IEnumerable<ComboBoxCandidate> candidates;

		public KlassenstufeComboBoxModel(ViewModel owner)
			: base(owner)
		{
			// The values are wrapped once and materialized with ToArray, so Candidates returns the
			// same candidate objects, in this order, on every read.
			candidates = new Klassenstufe[]
										 {
											 Klassenstufe.Bewerber,
											 Klassenstufe.Eins,
											 Klassenstufe.Zwei,
											 Klassenstufe.Drei,
											 Klassenstufe.Vier,
										 }.Select(klassenstufe => new SimpleComboBoxCandidate(klassenstufe)).ToArray();
		}

		public override IEnumerable<ComboBoxCandidate> Candidates
		{
			get { return candidates; }
		}
	}
}
