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

		public GenericComboBoxModel(ViewModel owner, IEnumerable<T> values)
			: this(owner, values.Select(value => (ComboBoxCandidate)new SimpleComboBoxCandidate(value)))
		{
		}

		/// <summary>
		/// Der Kandidat des Werts
		/// </summary>
		public ComboBoxCandidate SelectedCandidate
		{
			get { return candidates.FirstOrDefault(candidate => Equals(candidate.Value, Value)); }
			set { Value = value?.Value; }
		}

		/// <summary>
		/// Der Wert als T
		/// </summary>
		public T SelectedValue
		{
			get { return Value is T value ? value : default(T); }
		}

		public override IEnumerable<ComboBoxCandidate> Candidates
		{
			get { return candidates; }
		}
	}
}
