namespace RenriNex.ViewModels
{
	/// <summary>
	/// Kennzeichnet ein View-Model, das als Eigenschaft eines anderen View-Models zum Client geht
	/// </summary>
	public interface IViewModel
	{
	}
}
