/*
 * View model for a waiting indicator. Its text is kept in the inherited property store and falls
 * back to a fixed default when none is passed.
 */
namespace RenriNex.ViewModels
{
    public class WaitControlModel : ViewViewModel
    {
        public WaitControlModel(ViewModel owner, string text = null)
            : base(owner)
        {
            text = text ?? "Bitte warten...";
            Text = text;
        }

        public string Text
        {
            get
            {
                return Store.Get(() => Text);
            }
            set
            {
                Store.Set(() => Text, value);
            }
        }
    }
}
