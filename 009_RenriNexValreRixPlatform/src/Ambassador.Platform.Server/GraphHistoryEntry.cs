/*
 * Immutable wrapper around a single Type given at construction.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
	class GraphHistoryEntry
	{
		private readonly Type type;

		public GraphHistoryEntry(Type type)
		{
			this.type = type;
		}

		public Type Type
		{
			get { return this.type; }
		}
	}
}
