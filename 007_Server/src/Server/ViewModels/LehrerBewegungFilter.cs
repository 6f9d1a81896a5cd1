using RenriNex.ViewModels;
using System.ComponentModel;
using RenriNex.Remoting.Server;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerBewegungFilter : ListeFilter, INotifyPropertyChanged
	{
		private readonly ViewModel owner;
		private readonly GridControlModel gridControl;
		private readonly BasisItemContext context;
		private bool isFetched;

		private int? selectedSchuljahr;
		private bool? selectedAbgegangenPartition = false;

		public LehrerBewegungFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args)
		{
			this.owner = owner;
			this.context = context;
			this.gridControl = new GridControlModel(owner, context, layout);
			this.selectedSchuljahr = context.Schule.LaufendesSchuljahr;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public override GridControlModel GridControl => gridControl;

		[Remote]
		public int? SelectedSchuljahr
		{
			get => selectedSchuljahr;
			set
			{
				selectedSchuljahr = value;
				isFetched = false;
				PropertyChanged.Raise(this, () => SelectedSchuljahr);
			}
		}

		[Remote]
		public bool? SelectedAbgegangenPartition
		{
			get => selectedAbgegangenPartition;
			set
			{
				selectedAbgegangenPartition = value;
				isFetched = false;
			}
		}

		public override void ForceUpdateItemsSource()
		{
			isFetched = false;
			UpdateItemsSource();
		}

		private GridRowViewModel CreateRow(LehrerBewegung bew)
		{
			return new GridRowViewModel(owner,
				row => new LehrerBewegungValueViewModel(row, bew),
				row => new LehrerBewegungViewModel(row, bew));
		}
	}
}
