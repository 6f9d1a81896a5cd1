/*
 * Builds the workflow catalog once at construction by scanning the given assemblies for types that
 * carry an IWorkflowAttribute. It then serves that catalog together with the root workflow and the
 * redirector.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RenriNex.ValreRix.Platform
{
	public class RenvodorPlatform : IWorkflowDescriptionProvider
	{
		private readonly IRedirector redirector;
		private readonly IEnumerable<WorkflowDescription> workflowDescriptions;
		private readonly Type rootWorkflow;

        public RenvodorPlatform(IRedirector redirector, Type rootWorkflow, IEnumerable<Assembly> assemblies)
		{
            this.redirector = redirector;
			
			List<WorkflowDescription> list = new List<WorkflowDescription>();

            foreach (Assembly asm in assemblies)
            {
                foreach (Type type in Discoverer.GetLoadableTypes(asm)) // unter Mono fehlen die Typen mit WPF-Membern
                {
                    if (type.FindAttribute<IWorkflowAttribute>() != null)
                    {
                        WorkflowDescription description = new WorkflowDescription(type);
                        // A second description equal to one already found, for example from an
                        // assembly listed twice, throws ArgumentException naming the type.
                        if (list.Contains(description))
                        {
                            throw new ArgumentException(string.Format("Workflow ist schon registriert: {0}", type));
                        }
                        list.Add(description);
                    }
                }
            }
			
			// Copied to an array, so the exposed sequence cannot grow after construction.
			this.workflowDescriptions = list.ToArray();

            this.rootWorkflow = rootWorkflow;
		}

		#region IWorkflowDescriptionProvider Members
		public IRedirector Redirector
		{
			get { return this.redirector; }
		}

		public IEnumerable<WorkflowDescription> WorkflowDescriptions
		{
			get { return this.workflowDescriptions; }
		}

        public Type RootWorkflow
        {
            get { return this.rootWorkflow; }
        }
		#endregion
	}
}
