/*
 * View model for a Klasse entity that keeps the entity and exposes a remote command to open the
 * class view for it.
 */
#pragma warning disable 108 // [cil-ignore]
using RenriNex.ViewModels;
using System.Windows.Input;

using RenriNex.Entities;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
	[global::RenriNex.ViewModels.ModelType(typeof(Klasse))]
	public class KlasseViewModel : BasisItemViewModel
	{
	
		readonly Klasse klasse;
		
		public KlasseViewModel(global::RenriNex.ViewModels.ViewModel owner, Klasse @klasse)
			: base(owner, @klasse)
		{
			this.klasse = @klasse;
		}
		
		public Klasse Klasse
		{
			get
			{
				return klasse;
			}
		}
		
		[global::RenriNex.Remoting.Server.Remote]
		public global::System.Windows.Input.ICommand CommandGoTo
		{
			get
			{
				// The target is KlassenansichtViewModel, and the ItemReferenceArgs built from this
				// class's entity make the opened view show this exact class.
				return this.Store.GetCommandBrowseTo(() => CommandGoTo, NavigationContext, typeof(KlassenansichtViewModel), new ItemReferenceArgs(klasse));
			}
		}
	}
}
