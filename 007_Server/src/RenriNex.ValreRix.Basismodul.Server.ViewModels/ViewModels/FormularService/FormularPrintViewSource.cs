/*
 * Renders a form to PDF for a recipient set fixed at construction.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public class FormularPrintViewSource : IPrintViewSource
    {
        private readonly Formular formular;
        private readonly Formular templateFormular;
        private readonly BasisItemContext context;
        private readonly object[] empfängers;

        public FormularPrintViewSource(Formular formular, Formular templateFormular, BasisItemContext context, object[] empfängers)
        {
            this.formular = formular;
            this.templateFormular = templateFormular;
            this.context = context;
            this.empfängers = empfängers;
        }

        public byte[] CreatePdf()
        {
            // The definition is looked up by the form's own Definition name. The recipients are
            // turned into one data source in the given context, and the form, its template and
            // that data go to the rich editor layer.
            var definition = FormularDefinition.GetDefinition(formular.Definition);
            var factory = new FormularDataSourceFactory(definition, context);
            var ds = factory.CreateDataSource(empfängers);
            return RichEditorAbstractionLayer.Instance.CreatePdf(formular, templateFormular, ds);
        }
    }
}
