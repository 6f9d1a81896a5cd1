/*
 * Attribute used by GraphWorkflow.AddNodeRedirected. For any type it reports the redirected type
 * as the workflow type, gives no name, and offers the redirected type's local args type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Platform
{
    public class GraphNodeRedirectedWorkflowAttribute : IWorkflowAttribute
    {
        private readonly Type redirected;

        public GraphNodeRedirectedWorkflowAttribute(Type redirected)
        {
            this.redirected = redirected;
        }

        public string Name
        {
            get { return null; }
        }

        public Type GetWorkflowType(Type type)
        {
            return redirected;
        }

        public IEnumerable<Type> GetArgsType(Type type)
        {
            // A null args type is filtered out, so a type without local args yields an empty
            // sequence.
            return new[] { 
                WorkflowAttribute.GetLocalArgsType(redirected) 
            }.Where(t => t != null).ToArray();
        }
    }
}
