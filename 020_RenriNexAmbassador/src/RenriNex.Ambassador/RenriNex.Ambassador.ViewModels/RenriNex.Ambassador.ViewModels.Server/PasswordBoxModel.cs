namespace RenriNex.ViewModels
{
    public class PasswordBoxModel :
		CommonControlModel<string>
	{
		public PasswordBoxModel(ViewModel owner)
			: base(owner)
		{
		}
	}
}
