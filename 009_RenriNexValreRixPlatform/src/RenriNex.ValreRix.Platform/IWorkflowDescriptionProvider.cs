/*
 * Supplies the known workflow descriptions and the type of the root workflow.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Platform
{
	public interface IWorkflowDescriptionProvider
	{
		IEnumerable<WorkflowDescription> WorkflowDescriptions { get; }
		Type RootWorkflow { get; }
	}
}
