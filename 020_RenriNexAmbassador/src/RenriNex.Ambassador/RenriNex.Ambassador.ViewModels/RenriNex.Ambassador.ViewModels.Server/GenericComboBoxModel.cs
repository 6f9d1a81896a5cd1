using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ViewModels
{
	/// <summary>
	/// Combobox über Werte des Typs T
	/// </summary>
	public class GenericComboBoxModel<T> : ComboBoxModel
	{
		private readonly IEnumerable<ComboBoxCandidate> candidates;

		public GenericComboBoxModel(ViewModel owner, IEnumerable<ComboBoxCandidate> candidates)
			: base(owner)
		{
			this.candidates = candidates.ToArray();
		}

		/// <param name="nullText">Text des Eintrags für keinen Wert (null)</param>
		public GenericComboBoxModel(ViewModel owner, IEnumerable<T> values, string nullText)
			: this(owner, new[] { new SimpleComboBoxCandidate(null, nullText) }.Concat(values.Select(value => new SimpleComboBoxCandidate(value))))
		{
		}

		public override IEnumerable<ComboBoxCandidate> Candidates
		{
			get { return candidates; }
		}
	}
}
