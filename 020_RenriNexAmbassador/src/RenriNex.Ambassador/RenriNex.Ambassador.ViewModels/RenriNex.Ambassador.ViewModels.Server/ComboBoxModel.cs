using System.Collections.Generic;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	/// <summary>
	/// Combobox: der Wert ist der Value eines der Kandidaten
	/// </summary>
	public abstract class ComboBoxModel : CommonControlModel
	{
		protected ComboBoxModel(ViewModel owner)
			: base(owner)
		{
		}

		[Remote(Fetch = true)]
		public abstract IEnumerable<ComboBoxCandidate> Candidates { get; }
	}

	/// <summary>
	/// Eintrag einer Combobox: Wert und die Texte in der Liste und im Feld
	/// </summary>
	public abstract class ComboBoxCandidate
	{
		public abstract object Value { get; }

		public abstract string DisplayStringCandidate { get; }

		public abstract string DisplayStringValue { get; }
	}
}
