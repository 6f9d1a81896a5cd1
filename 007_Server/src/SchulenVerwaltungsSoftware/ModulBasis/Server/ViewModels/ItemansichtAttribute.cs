/*
 * Attribute that names, for an item view, the item type and the fetcher type used to load it.
 */
using RenriNex.Entities;
using RenriNex.Platform.Server;
using System;

namespace RenriNex.ValreRix.Basismodul
{
	public class ItemansichtAttribute : Attribute
	{
		public Type TypeItem { get; set; }
		public Type Fetcher { get; set; }
	}
}
