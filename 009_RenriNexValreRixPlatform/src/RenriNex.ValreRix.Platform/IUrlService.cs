/*
 * Builds URLs from a relative URL or from a workflow type and its arguments, and returns the
 * previous URL.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
	public interface IUrlService
	{
		string GetAbsoluteUrl(string relativeUrl);
		string GetAbsoluteUrl(Type typeWorkflow, IWorkflowArgs args);
		string GetPreviousUrl();
	}
}
