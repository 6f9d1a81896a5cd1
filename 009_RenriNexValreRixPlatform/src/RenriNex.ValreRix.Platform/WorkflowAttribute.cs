/*
 * Attribute placed on a workflow class that lists generic wrapper definitions. It computes the
 * concrete type to instantiate by nesting the class inside those wrappers. It also collects the
 * IWorkflowArgs types taken by the constructors of the class and of the wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenriNex.ValreRix.Platform
{
	[AttributeUsage(AttributeTargets.Class)]
	public class WorkflowAttribute : Attribute, IWorkflowAttribute
	{
		private readonly Type[] genericWorkflowDefinitions;

		public WorkflowAttribute(params Type[] genericWorkflowDefinitions)
		{
			this.genericWorkflowDefinitions = genericWorkflowDefinitions;
		}

		public string Name { get; set; }

		public virtual Type GetWorkflowType(Type type)
		{
			return GetWorkflowType(genericWorkflowDefinitions.Where(definition => definition.IsGenericTypeDefinition), type); // ein Redirector (nicht generisch) wird nicht umhüllt
		}

		public IEnumerable<Type> GetArgsType(Type type)
		{
			// Union removes duplicates and keeps the class first; each type contributes at most
			// one args type, and types without one are dropped.
			return new[] { type }.Union(genericWorkflowDefinitions).Select(w => GetLocalArgsType(w)).Where(t => t != null).ToArray();
		}

		private static Type GetWorkflowType(IEnumerable<Type> genericWorkflowDefinitions, Type type)
		{
			if (genericWorkflowDefinitions.Count() == 0)
			{
				return type;
			}
			else
			{
				// First definition is outermost: for [A<>, B<>] and W the result is A<B<W>>; with
				// no definitions, W itself is returned.
				return genericWorkflowDefinitions.First().MakeGenericType(GetWorkflowType(genericWorkflowDefinitions.Skip(1), type));
			}
		}

		internal static Type GetLocalArgsType(Type type)
		{
			// Expects a single public constructor and throws InvalidOperationException if there
			// are more. It returns the first parameter type assignable to IWorkflowArgs, or null
			// if there is none.
			if (type.GetConstructors().Length > 1) throw new InvalidOperationException();
			return (from parameterInfo in type.GetConstructors()[0].GetParameters() where typeof(IWorkflowArgs).IsAssignableFrom(parameterInfo.ParameterType) select parameterInfo.ParameterType).FirstOrDefault();
		}
	}
}
