namespace RenriNex.ViewModels
{
    public class NullableBoolCheckBoxModel :
		CommonControlModel<bool?>
	{
		public NullableBoolCheckBoxModel(ViewModel owner)
			: base(owner)
		{
		}
	}
}
