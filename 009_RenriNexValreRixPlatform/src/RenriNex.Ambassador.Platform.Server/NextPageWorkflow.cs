/*
 * Page wrapper whose content is resolved from a type and that offers back and next commands. The
 * generic form fixes the type through T.
 */
using System;
using RenriNex.ViewModels;
using System.Windows.Input;

namespace RenriNex.ValreRix.Platform
{
    public class NextPageWorkflow<T> : NextPageWorkflow where T : ViewModel
    {
        public NextPageWorkflow(ViewModel owner)
            : base(owner, typeof(T))
        {
        }
    }

	public class NextPageWorkflow : ContentViewModel
    {
        public NextPageWorkflow(ViewModel owner, Type type)
            : base(owner)
        {
            Content = (ViewModel)base.Resolve(type);
        }

        public ICommand CommandBrowseBack
        {
            get { return Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack()); }
        }

        public ICommand CommandNextPage
        {
            // IGraphEdges is resolved when the command runs, so the next step comes from whatever
            // edge the graph registered for this node.
            get { return Store.GetCommand(() => CommandNextPage, () => Resolve<IGraphEdges>().BrowseNextPage()); }
        }
    }
}
