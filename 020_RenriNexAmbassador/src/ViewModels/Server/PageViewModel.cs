/*
 * Keeps a page's title and content in the view model's property store, and both can be fetched
 * remotely. When no content is given, the page starts with a WaitControlModel owned by the page,
 * which a later Content assignment can replace.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class PageViewModel : ViewViewModel
    {
        public PageViewModel(ViewModel owner, string title, object content = null)
            : base(owner)
        {
            Title = title;
            if (content == null)
            {
                Content = new WaitControlModel(this);
            }
            else
            {
                Content = content;
            }
        }

        [Remote(Fetch = true)]
        public string Title
        {
            get
            {
                return Store.Get(() => Title);
            }
            set
            {
                Store.Set(() => Title, value);
            }
        }

        [Remote(Fetch = true)]
        public object Content
        {
            get
            {
                return Store.Get(() => Content);
            }
            set
            {
                Store.Set(() => Content, value);
            }
        }
    }
}
