/*
 * Plain container that bundles a formular with its id, template formular, field groups and data
 * source.
 */
namespace RenriNex.ValreRix.Basismodul
{
	public class FormularEditorData
	{
		public FormularId FormularId { get; set; }
		public Formular Formular { get; set; }
		public Formular TemplateFormular { get; set; }
		public Feldgruppe[] Feldgruppen { get; set; }
		public FormularDataSource DataSource { get; set; }
	}
}
