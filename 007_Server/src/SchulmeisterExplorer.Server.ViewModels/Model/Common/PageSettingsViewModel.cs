/*
 * Edits a ListenlayoutPageSettings in a dialog. Paper size and orientation combo boxes are bound
 * straight to the settings, while margins go through a preset combo box and four decimal text
 * boxes in centimetres. The constructor first derives the selection and text box values from the
 * stored margins, then wires the combo box so later selections refill and enable or disable the
 * text boxes. Stored margins change only when UpdateMargins runs, from CommandApply or OnOk,
 * before the optional apply callback. PrintWorkflow shows a T view model followed by a print
 * preview.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Database;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class PageSettingsViewModel : DialogModel
    {
        /// <summary>
        /// pageSettings is edited in place and must not be null, because UpdateViewModelMargins
        /// reads its Margins at once; actionApply may be null and is then skipped.
        /// </summary>
        public PageSettingsViewModel(ViewModel owner, ListenlayoutPageSettings pageSettings, Action actionApply = null) : base(owner)
        {
            this.actionApply = actionApply;
            this.pageSettings = pageSettings;
            UpdateViewModelMargins();
            UpdateTextBoxEnabled();
            // The handler is attached only after the initial selection is made, so that selection
            // cannot run UpdateTextBoxesFromComboBox and, for a custom selection, overwrite the
            // text box values just taken from pageSettings with those of CustomMargins.
            ComboBoxMargins.ValueChanged += (sender, e) =>
                                            {
                                                UpdateTextBoxesFromComboBox();
                                                UpdateTextBoxEnabled();
                                            };

            comboBoxPaperSize = new GenericComboBoxModel<string>(this, new[] { "A4", "A3" });
            // Paper size and orientation are bound to pageSettings directly, so unlike the margins
            // they are not written by UpdateMargins.
            comboBoxPaperSize.BindValue().ToSource(pageSettings, x => x.PaperSizeName);

            // Orientation is a bool: false is shown as portrait and true as landscape, matching
            // pageSettings.Landscape.
            comboBoxOrientation =
                    new GenericComboBoxModel<bool>(
                        this,
                        new[]
                        {
                            new SimpleComboBoxCandidate(false, "Hochformat"),
                            new SimpleComboBoxCandidate(true, "Querformat")
                        });
            comboBoxOrientation.BindValue().ToSource(pageSettings, x => x.Landscape);
        }

        private readonly ListenlayoutPageSettings pageSettings;
        private readonly Action actionApply;
        private readonly GenericComboBoxModel<string> comboBoxPaperSize;
        private readonly GenericComboBoxModel<bool> comboBoxOrientation;

        public GenericComboBoxModel<string> ComboBoxPaperSize
        {
            get { return comboBoxPaperSize; }
        }

        public GenericComboBoxModel<bool> ComboBoxOrientation
        {
            get { return comboBoxOrientation; }
        }

        public GenericComboBoxModel<Margins> ComboBoxMargins
        {
            get
            {
                // Presets are compared by value with pageSettings.Margins in
                // UpdateViewModelMargins; selecting the CustomMargins entry enables the text boxes
                // and makes UpdateMargins read them instead of a preset.
                return Store.GetConst(() => ComboBoxMargins,
                                      () =>
                                      new GenericComboBoxModel<Margins>(
                                              this,
                                              new[]
                                              {
                                                  new SimpleComboBoxCandidate(
                                                          ListenlayoutPageSettings.NormalMargins, "Rand: Normal"),
                                                  new SimpleComboBoxCandidate(
                                                          ListenlayoutPageSettings.SmallMargins, "Rand: Schmal"),
                                                  new SimpleComboBoxCandidate(
                                                          ListenlayoutPageSettings.MediumMargins, "Rand: Mittel"),
                                                  new SimpleComboBoxCandidate(
                                                          ListenlayoutPageSettings.LargeMargins, "Rand: Breit"),
                                                  new SimpleComboBoxCandidate(
                                                          ListenlayoutPageSettings.CustomMargins, "Rand: Benutzerdefiniert")
                                              }));
            }
        }

        public DecimalTextBoxModel TextBoxMarginLeft
        {
            // Each margin text box holds centimetres, converted to and from the hundredths of an
            // inch used by Margins.
            get { return Store.GetConst(() => TextBoxMarginLeft, () => new DecimalTextBoxModel(this)); }
        }

        public DecimalTextBoxModel TextBoxMarginRight
        {
            get { return Store.GetConst(() => TextBoxMarginRight, () => new DecimalTextBoxModel(this)); }
        }

        public DecimalTextBoxModel TextBoxMarginTop
        {
            get { return Store.GetConst(() => TextBoxMarginTop, () => new DecimalTextBoxModel(this)); }
        }

        public DecimalTextBoxModel TextBoxMarginBottom
        {
            get { return Store.GetConst(() => TextBoxMarginBottom, () => new DecimalTextBoxModel(this)); }
        }

        [Remote(Fetch = true)]
        public System.Windows.Input.ICommand CommandApply
        {
            get
            {
                // Runs the same steps as OnOk except setting DialogResult, so settings can be
                // applied while the dialog stays open.
                return Store.GetCommand(() => CommandApply,
                                        () =>
                                        {
                                            UpdateMargins();
                                            if (actionApply != null)
                                            {
                                                actionApply();
                                            }
                                        });
            }
        }

        protected override void OnOk()
        {
            // Margins are written back before actionApply runs, so the callback sees the edited
            // settings.
            UpdateMargins();
            if (actionApply != null)
            {
                actionApply();
            }
            DialogResult = true;
        }

        private void UpdateMargins()
        {
            // For the custom entry the centimetre values are converted and truncated: 2.5 cm gives
            // 2.5 * 100 / 2.54 = 98.43, stored as 98. Any other entry copies its preset Margins.
            if (ComboBoxMargins.SelectedValue == ListenlayoutPageSettings.CustomMargins)
            {
                pageSettings.Margins = new Margins((int)((double)TextBoxMarginLeft.Value * 100 / 2.54),
                                                   (int)((double)TextBoxMarginRight.Value * 100 / 2.54),
                                                   (int)((double)TextBoxMarginTop.Value * 100 / 2.54),
                                                   (int)((double)TextBoxMarginBottom.Value * 100 / 2.54));
            }
            else
            {
                pageSettings.Margins = ComboBoxMargins.SelectedValue;
            }
        }

        private void UpdateViewModelMargins()
        {
            var matchingCandidate = ComboBoxMargins.Candidates.FirstOrDefault(c => (Margins)c.Value == pageSettings.Margins);
            // No preset equals the stored margins, so the custom entry is selected and the text
            // boxes come from pageSettings itself; after the truncation in UpdateMargins, 2.5 cm
            // entered returns here as 98 * 2.54 / 100 = 2.4892 cm.
            if (matchingCandidate == null)
            {
                matchingCandidate = ComboBoxMargins.Candidates.FirstOrDefault(c => (Margins)c.Value == ListenlayoutPageSettings.CustomMargins);
                ComboBoxMargins.SelectedCandidate = matchingCandidate;
                TextBoxMarginTop.Value = (decimal)pageSettings.Margins.Top * new decimal(2.54) / 100;
                TextBoxMarginBottom.Value = (decimal)pageSettings.Margins.Bottom * new decimal(2.54) / 100;
                TextBoxMarginLeft.Value = (decimal)pageSettings.Margins.Left * new decimal(2.54) / 100;
                TextBoxMarginRight.Value = (decimal)pageSettings.Margins.Right * new decimal(2.54) / 100;
            }
            else
            {
                ComboBoxMargins.SelectedCandidate = matchingCandidate;
                UpdateTextBoxesFromComboBox();
            }
        }

        private void UpdateTextBoxEnabled()
        {
            // Text boxes are editable only while the custom entry is selected; with no selection
            // their state is left as it is.
            if (ComboBoxMargins.SelectedCandidate != null)
            {
                TextBoxMarginTop.IsEnabled = TextBoxMarginBottom.IsEnabled = TextBoxMarginLeft.IsEnabled = TextBoxMarginRight.IsEnabled =
                                                      (Margins)ComboBoxMargins.SelectedCandidate.Value == ListenlayoutPageSettings.CustomMargins;
            }
        }

        private void UpdateTextBoxesFromComboBox()
        {
            // Shows the selected preset in centimetres, e.g. 100 hundredths of an inch becomes
            // 2.54 cm; with no selection the text boxes keep their values.
            if (ComboBoxMargins.SelectedCandidate != null)
            {
                var margins = (Margins)ComboBoxMargins.SelectedCandidate.Value;
                TextBoxMarginTop.Value = (decimal)margins.Top * new decimal(2.54) / 100;
                TextBoxMarginBottom.Value = (decimal)margins.Bottom * new decimal(2.54) / 100;
                TextBoxMarginLeft.Value = (decimal)margins.Left * new decimal(2.54) / 100;
                TextBoxMarginRight.Value = (decimal)margins.Right * new decimal(2.54) / 100;
            }
        }
    }

    [GenericWorkflowDefinition]
    public class PrintWorkflow<T> : GraphWorkflow
            where T : ViewModel
    {
        public PrintWorkflow(ViewModel owner) : base(owner)
        {
            // The provider is registered for the workflow; T runs first, the next edge leads to
            // PrintPreviewViewModel, and the workflow shuts down after the preview.
            var viewSourceProvider = new PrintViewSourceProvider();
            RegisterInstance(viewSourceProvider);

            AddNode<T, NextGraphEdges<PrintPreviewViewModel>>();
            AddNode<PrintPreviewViewModel, ShutdownGraphEdges>();

            Start<T>();
        }
    }
}
