/*
 * Marker attribute: TopicFactory.Create registers every type that carries it with each new topic.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
	public class GenericWorkflowDefinitionAttribute : Attribute
	{
		public GenericWorkflowDefinitionAttribute()
		{
		}
	}
}
