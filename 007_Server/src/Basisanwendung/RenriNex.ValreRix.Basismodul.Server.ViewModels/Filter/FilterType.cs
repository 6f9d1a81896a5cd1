/*
 * Declares FilterType with two values, Schuljahr and Zeitraum.
 */
using System.Windows;
using log4net;
using RenriNex.ViewModels;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	public enum FilterType
	{
		Schuljahr, Zeitraum
	}
}
