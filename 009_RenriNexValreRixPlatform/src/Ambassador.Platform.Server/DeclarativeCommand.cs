/*
 * Command that opens a workflow type with fixed args, and also shows that target as an absolute
 * URL with a new-tab flag, so it can be rendered as a link.
 */
using System;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class DeclarativeCommand : RelayCommand, ILinkDeclaration
	{
		private readonly INavigationService navigationContext;
		private readonly Type typeWorkflow;
		private readonly IWorkflowArgs args;
		private readonly bool newTab;

		public DeclarativeCommand(INavigationService navigationContext, Type typeWorkflow, IWorkflowArgs args, bool newTab = false)
			: base((object o) => {}, null)
		{
			this.navigationContext = navigationContext;
			this.typeWorkflow = typeWorkflow;
			this.args = args;
			this.newTab = newTab;
		}

		public string Url
		{
			get { return navigationContext.UrlService.GetAbsoluteUrl(typeWorkflow, args); }
		}

		public bool NewTab
		{
			get { return newTab; }
		}

		/// <summary>
		/// Overrides execution entirely, so the empty delegate handed to the base never runs, and
		/// newTab plays no part here.
		/// </summary>
		public override void Execute(object parameter)
		{
			navigationContext.BrowseTo(typeWorkflow, args);
		}
	}
}
