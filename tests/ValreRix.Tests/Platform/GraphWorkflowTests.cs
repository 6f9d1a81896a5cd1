using System;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using Xunit;

namespace ValreRix.Tests.Platform
{
    public class GraphWorkflowTests
    {
        /// <summary>der übergeordnete Workflow, bei dessen Navigation sich ein GraphWorkflow anmeldet</summary>
        class Navigation : INavigationService
        {
            public EventHandler<BookmarkCancelEventArgs> Handler;
            public event EventHandler<BookmarkCancelEventArgs> Navigating { add { Handler += value; } remove { Handler -= value; } }
            public string WorkflowDisplayName => "Klasseneinteilung";
            public IUrlService UrlService => null;
            public void BrowseTo(Type type, IWorkflowArgs args = null) { }
            public void BrowseTo(string url) { }
            public void BrowseBack() { }
            public void Shutdown() { }
        }

        [Fact]
        public void GeschlossenerWorkflowMeldetSichVonDerNavigationAb()
        {
            var navigation = new Navigation();
            var owner = new ViewModel(null);
            owner.RegisterInstance<INavigationService>(navigation);

            var workflow = new GraphWorkflow(owner);
            Assert.NotNull(navigation.Handler);
            workflow.Dispose();
            Assert.Null(navigation.Handler);
        }
    }
}
