/*
 * Describes a workflow class: its name, the type to instantiate, and its argument types.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Platform
{
	public interface IWorkflowAttribute
	{
		string Name { get; }
		Type GetWorkflowType(Type type);
		IEnumerable<Type> GetArgsType(Type type);
	}

}
