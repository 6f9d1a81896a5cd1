/*
 * A lookup view model for StammdatenEintrag values: the generic class wraps a ListLookupModel that
 * shows each entry's Bezeichnung and exposes its lookup box, and it reports BezeichnungLookup as a
 * remote fetch path.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.ViewModels.Lookup;
using System;
using System.Linq.Expressions;
using System.ComponentModel;

namespace RenriNex.ValreRix.Basismodul
{
	public class StammdatenLookupModel : ViewModel, INotifyPropertyChanged
	{
		public StammdatenLookupModel(ViewModel owner) : base(owner)
		{

		}

		/// <summary>
		/// Because the class lists INotifyPropertyChanged again, this empty event implements the
		/// interface, so handlers added through it or through this type are dropped and never
		/// called.
		/// </summary>
		public new event PropertyChangedEventHandler PropertyChanged
		{
			add { }
			remove { }
		}
	}

	public class StammdatenLookupModel<T> : StammdatenLookupModel, IRemoteFetchHint
	{
		public StammdatenLookupModel(ViewModel owner, T item, Expression<Func<T, StammdatenEintrag>> expression) : base(owner)
		{
			// Entries are shown by Bezeichnung; the second constructor names the property as a
			// string instead of an expression.
			listLookup = new ListLookupModel<T, StammdatenEintrag>(this, item, expression, eintrag => eintrag.Bezeichnung);
		}

		public StammdatenLookupModel(ViewModel owner, T item, string propertyName) : base(owner)
		{
			listLookup = new ListLookupModel<T, StammdatenEintrag>(this, item, propertyName, "Bezeichnung");
		}

		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.Add("BezeichnungLookup");
		}

		public LookupBoxModel<StammdatenEintrag> BezeichnungLookup { get { return listLookup.LookupBox; } }

		private readonly ListLookupModel<T, StammdatenEintrag> listLookup;
	}
}
