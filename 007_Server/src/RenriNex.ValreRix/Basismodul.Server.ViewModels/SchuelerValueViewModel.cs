/*
 * Read-only projection of a Schüler into plain values. Linked institutions become their Name1
 * text, the school lists become newline-joined text, and Id is passed through.
 */
#pragma warning disable 108 // [cil-ignore]
using System;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchülerValueViewModel : BasismodulValueViewModel
	{
		private readonly Schüler schüler;

		public SchülerValueViewModel(ViewModel owner, Schüler schüler) : base(owner, schüler) // wie SchülerBewegungValueViewModel ihn erzeugt
		{
			this.schüler = schüler;
		}
		
		private ErzbPersonValueViewModel mutter;
		public ErzbPersonValueViewModel Mutter
		{
			get { return mutter; }
		}
		
		private ErzbPersonValueViewModel vater;
		public ErzbPersonValueViewModel Vater
		{
			get { return vater; }
		}

		private ErzbPersonValueViewModel sonstige;
		public ErzbPersonValueViewModel Sonstige
		{
			get { return sonstige; }
		}
		
		public string Arzt
		{
			// The linked item is cast to Institution to read Name1, so a linked object of another
			// type would throw InvalidCastException. Krankenkasse and WeiterfuehrendeSchule follow
			// the same pattern.
			get { return ObjectHelper.Safe(schüler.Arzt, arzt => ((Institution) arzt).Name1); }
		}

		public string Krankenkasse
		{
			get { return ObjectHelper.Safe(schüler.Krankenkasse, k => ((Institution) k).Name1); }
		}

		public string WeiterfuehrendeSchule
		{
			get { return ObjectHelper.Safe(schüler.WeiterfuehrendeSchule, k => ((Institution) k).Name1); }
		}

		public string BisherigeSchulen
		{
			// Each entry is turned into text with its ToString and joined with line breaks. Two
			// entries give one line break, and an empty list gives an empty string.
			get { return string.Join("\n", schüler.BisherigeSchulen); }
		}
		
		public string Schullaufbahns
		{
			get { return string.Join("\n", schüler.Schullaufbahns); }
		}
		
		public int Id
		{
			get { return schüler.Id; }
		}
	}
}
