/*
 * Derives workflow metadata from a type and its workflow attribute. The name comes from the
 * attribute or from the type name with a Workflow or ViewModel suffix removed. The display name
 * comes from DisplayNameAttribute or from the name before ReplaceUmlaute. The one-argument
 * constructor finds the attribute itself and throws ArgumentException if it is missing; the other
 * takes the attribute as given. Two descriptions are equal when they instantiate the same type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenriNex.ValreRix.Platform
{
	public class WorkflowDescription
	{
		private readonly Type type;
		private readonly Type typeToInstantiate;
		private readonly string name;
		private readonly IEnumerable<Type> typeArgs;
		private readonly string displayName;

		public WorkflowDescription(Type type)
		{
			this.type = type;
			var workflowAtt = type.FindAttribute<IWorkflowAttribute>();
			if (workflowAtt == null) throw new ArgumentException("Workflow benötigt WorkflowAttribute");
			name = workflowAtt.Name.WithDefault(ExtractName(type));
			typeToInstantiate = workflowAtt.GetWorkflowType(type);
			typeArgs = workflowAtt.GetArgsType(type);
			var displayNameAtt = type.FindAttribute<DisplayNameAttribute>();
			if (displayNameAtt != null)
			{
				displayName = displayNameAtt.DisplayName;
			}
			else
			{
				displayName = name;
			}
			// Conversion runs last, so a display name taken from the name keeps the unconverted
			// text.
			name = name.ReplaceUmlaute();
		}


		public WorkflowDescription(Type type, IWorkflowAttribute workflowAtt)
		{
			this.type = type;
			name = workflowAtt.Name.WithDefault(ExtractName(type));
			typeToInstantiate = workflowAtt.GetWorkflowType(type);
			typeArgs = workflowAtt.GetArgsType(type);
			var displayNameAtt = type.FindAttribute<DisplayNameAttribute>();
			if (displayNameAtt != null)
			{
				displayName = displayNameAtt.DisplayName;
			}
			else
			{
				displayName = name;
			}
			name = name.ReplaceUmlaute();
		}

		public Type Type => type;
		public Type TypeToInstantiate => typeToInstantiate;
		public string Name => name;
		public IEnumerable<Type> TypeArgs => typeArgs;
		public string DisplayName => displayName;

		public override bool Equals(object obj)
		{
			var description = obj as WorkflowDescription;
			// Type and Name are ignored: two classes that resolve to the same concrete type count
			// as one description, and GetHashCode agrees.
			return description != null && description.typeToInstantiate == typeToInstantiate;
		}

		public override int GetHashCode()
		{
			return typeToInstantiate.GetHashCode();
		}

		private static string ExtractName(Type type)
		{
			// Example: OrderWorkflow gives Order and CustomerViewModel gives Customer; the
			// Workflow suffix is checked first.
			if (type.Name.EndsWith("Workflow")) return type.Name.Substring(0, type.Name.Length - "Workflow".Length);
			if (type.Name.EndsWith("ViewModel")) return type.Name.Substring(0, type.Name.Length - "ViewModel".Length);
			return type.Name;
		}
	}
}
