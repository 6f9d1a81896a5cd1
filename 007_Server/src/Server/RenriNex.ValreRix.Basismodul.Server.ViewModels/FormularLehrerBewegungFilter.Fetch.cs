using System.Data;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	public partial class FormularLehrerBewegungFilter
	{
		/// <summary>
		/// Lädt die Lehrerbewegungen des Filters (Schuljahr und Abgang, oder die ausgewählten Ids), einmal je Änderung.
		/// </summary>
		private void Fetch()
		{
			if (!this.isFetched)
			{
				this.isFetched = true;

				using (var tr = this.context.BeginTransaction(IsolationLevel.ReadCommitted))
				{
					IQueryable<LehrerBewegung> query = tr.Query<LehrerBewegung>();

					if (this.useExtendedFilter)
					{
						var ids = this.extendedFilter.ToArray();
						query = query.Where(bew => ids.Contains(bew.Id));
					}
					else
					{
						query = this.selectedSchuljahr == null ? query.WhereEhemalig(tr) : query.Where(bew => bew.Schuljahr == this.selectedSchuljahr);
					}

					if (this.selectedAbgegangenPartition != null)
					{
						query = this.selectedAbgegangenPartition.Value ? query.Where(bew => bew.Lehrer.Abgangsdatum != null) : query.Where(bew => bew.Lehrer.Abgangsdatum == null);
					}

					this.lehrerBewegungen = query
						.Fetch(bew => bew.Lehrer).ThenFetch(l => l.Adresse)
						.ToList()
						.OrderBy(bew => bew.Lehrer.Name)
						.ThenBy(bew => bew.Lehrer.Vorname)
						.ToArray();
				}
			}
		}
	}
}
