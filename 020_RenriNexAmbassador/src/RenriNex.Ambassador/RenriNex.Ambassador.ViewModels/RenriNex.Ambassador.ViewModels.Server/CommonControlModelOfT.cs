namespace RenriNex.ViewModels
{
	/// <summary>
	/// Steuerelement-Modell mit einem Wert des Typs T
	/// </summary>
	public class CommonControlModel<T> : CommonControlModel
	{
		protected CommonControlModel(ViewModel owner)
			: base(owner)
		{
		}

		public new T Value
		{
			get { return (T)base.Value; }
			set { base.Value = value; }
		}
	}
}
