/*
 * Hosts a ribbon window in which a form document is edited in a rich-text control, filled with
 * merge and picture fields, printed and saved to a server. The constructor wires the keyboard,
 * load and record-change handlers and builds the ribbon commands. Once the window has loaded,
 * LoadData builds the field list from the first data row and hands the form and letterhead
 * template to the presenter. It re-enables the UI only after queued image updates. Saving turns
 * the presenter's document into a Formular and sends it with WebHelper.Put, going through a
 * save-as dialog for system forms; closing with unsaved changes asks first. formularId, Args and
 * the control's Modified flag are the state these paths share.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.SpellChecker;
using DevExpress.Xpf.SpellChecker.UI;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Entities;
using ValreRix.Desktop;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;





namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder until LoadData replaces it with editorData.FormularId. Its Name and IsSystem
        /// drive the window title, the About text and whether saving goes through the save-as
        /// dialog.
        /// </summary>
        FormularId formularId = new FormularId();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Supplies the form, template, field groups and data source. LoadData and several commands
        /// read it, so they need a non-null value even though the constructor parameter defaults to
        /// null.
        /// </summary>
        private readonly FormularEditorData editorData;
        private readonly string appTitle;
        private readonly Uri uriBase;

        /// <summary>
        /// Only stores the arguments and wires handlers and commands. Loading the document waits
        /// for the Loaded event, which comes after InitializeComponent has created the controls
        /// used here.
        /// </summary>
        public MainWindow(Uri uriBase = null, FormularClientEditorArgs args = null, RenriNex.ValreRix.Basismodul.FormularEditorData editorData=null, PostQueue postQueue=null)
        {
            this.Args = args;
            this.editorData = editorData;
            this.PostQueue = postQueue;

            InitializeComponent();



            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowState = WindowState.Maximized;

            // Reads the first AssemblyTitleAttribute of the running assembly, so the assembly must
            // carry one. UpdateTitle puts this text in front of the form name.
            appTitle = ((AssemblyTitleAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title;
            ribbonControl1.SelectedPage = pageHome;
            // The presenter wraps richEditControl1 and is used here to set the form, attach or
            // detach the letterhead, refresh images and produce the bytes that are saved.
            this.Presenter = new DxRichEditPresenter(richEditControl1, true);

            //schnell speichern
            this.PreviewKeyDown += (sender, e) =>
            {
                // Modifiers is compared exactly, so Ctrl+Shift+S or Ctrl+Alt+S does not trigger a
                // quick save. Handled keeps the key from reaching the editor.
                if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    e.Handled = true;
                    // An empty success action is passed because nothing has to follow a keyboard
                    // save.
                    SaveOrSaveAs(() => { });
                }
            };


            this.Loaded += (sender, e) =>
            {
                // Spell checking is attached first, then LoadData runs and Ready is raised once it
                // returns. The image update and re-enabling that LoadData queues on the dispatcher
                // may still be pending at that point.
                var spellChecker = SpellCheckerHelper.SpellChecker;
                spellChecker.SpellCheckMode = DevExpress.XtraSpellChecker.SpellCheckMode.AsYouType;
                richEditControl1.SpellChecker = spellChecker;

                this.LoadData();
                Ready?.Invoke(this, EventArgs.Empty);
            };

            //Centimeter wählen
            richEditControl1.Unit = DevExpress.Office.DocumentUnit.Centimeter;

            //Bei Wechsel des Datensatzes soll das Vorschaubild der Bilder neu berechnet werden.
            richEditControl1.ActiveRecordChanged += (sender, e) =>
            {
                // Queued on the dispatcher so the image previews are recomputed after the control
                // has finished switching to the new record.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
               {
                   this.Presenter.UpdateImages();
               }));
            };

            DataContext = this;
            // The parameter is the FeldInhalt of the clicked field entry. Picture fields are
            // inserted as a sized text box, every other type as a MERGEFIELD.
            CommandAddFeld = new ActionCommand(p =>
            {
                FeldInhalt f = ((FeldInhalt)p);
                var feld = f.Feld;
                if (feld.Type == typeof(Picture).Name)
                {
                    // Finds the picture's column by matching the field expression against the
                    // headers and takes the file name from the first data row. It then loads the
                    // image bytes stored under that name, which must be a key of DictImagesBytes.
                    var headers = new List<string>(editorData.DataSource.Headers);
                    var index = headers.IndexOf(feld.Expression);
                    var filename = editorData.DataSource.Cells[0][index];
                    var bi = DxUriStreamProvider.CreateBitmapImage(editorData.DataSource.DictImagesBytes[filename]);

                    // Images no wider than 2 are treated as not yet entered and only produce a
                    // hint instead of a field.
                    if (bi.Width > 2)
                    {
                        // Dividing by 96 and multiplying by 2.54 turns units of 1/96 inch into
                        // centimetres, the unit set on the control. For example, a width of 192
                        // gives 192 / 96 * 2.54 = 5.08 cm.
                        this.InsertPictureField(feld.Expression, bi.Width / 96 * 2.54, bi.Height / 96 * 2.54);
                    }
                    else
                    {
                        DXMessageBox.Show($"Es wurde noch kein(e) {feld.DisplayName} eingepflegt. Diesen können Sie in den Schulstammdaten einlesen.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                   
                    
                }
                else
                {
                    this.InsertMergefield(feld.Expression);
                }
            });

            CommandOpen = new ActionCommand(p =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    CheckFileExists = true,
                    Filter = "Microsoft Word|*.docx;*.doc"
                };

                if (openFileDialog.ShowDialog(this) == true)
                {
                    // The extension test is case-sensitive, so only a lower-case .docx name is
                    // loaded as OpenXml. Any other name, including .DOCX, is read as Doc.
                    richEditControl1.Document.LoadDocument(openFileDialog.FileName, Path.GetExtension(openFileDialog.FileName) == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);

                    // Queued on the dispatcher so the flag is set after the load has been handled.
                    // With Modified true, the close prompt treats the opened file as an unsaved
                    // change of the form.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        richEditControl1.Modified = true;
                    }));

                }
            });

            CommandInsertDocument = new ActionCommand(p =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    CheckFileExists = true,
                    Filter = "Microsoft Word|*.docx;*.doc"
                };

                if (openFileDialog.ShowDialog(this) == true)
                {
                    // Inserts the chosen file at the caret instead of replacing the document, with
                    // the same extension rule as CommandOpen.
                    richEditControl1.Document.InsertDocumentContent(richEditControl1.Document.CaretPosition, openFileDialog.FileName, Path.GetExtension(openFileDialog.FileName) == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        richEditControl1.Modified = true;
                    }));

                }
            });


            CommandBriefbogenAttach = new ActionCommand(p =>
            {
                this.Presenter.AttachTemplate();
            });

            CommandBriefbogenDetach = new ActionCommand(p =>
            {
                this.Presenter.DetachTemplate();
            });

            CommandSave = new ActionCommand(p =>
            {
                SaveOrSaveAs(() => { });

            });

            CommandSaveAs = new ActionCommand(p =>
            {
                SaveAs(() => { });

            });

            CommandPrint = new ActionCommand(p =>
            {
                    new PrintPreviewCommand(richEditControl1).Execute();
            });

            CommandPrintMailMerge = new ActionCommand(p =>
             {
                     // Works on a separate document server so the merge leaves the editor
                     // untouched. SaveToFormular hands over the current, possibly unsaved, editor
                     // content together with the template.
                     var richEditDocumentServer = new RichEditDocumentServer();
                     var presenter = new DxRichEditPresenter(richEditDocumentServer, false);

                     presenter.SetFormular(SaveToFormular(), editorData.TemplateFormular);

                     presenter.DataSource = editorData.DataSource;

                     RichEditControl richEditControl = new RichEditControl();
                     // NewSection puts each data record in its own section, so one print job holds
                     // one merged copy per row of the data source.
                     MailMergeOptions options = richEditDocumentServer.CreateMailMergeOptions();
                     options.MergeMode = MergeMode.NewSection;
                     richEditDocumentServer.MailMerge(options, richEditControl.Document);


                     // The server and the temporary control are disposed right after printing,
                     // because nothing else keeps the merged result.
                     new PrintCommand(richEditControl).Execute();

                     richEditDocumentServer.Dispose();
                     richEditControl.Dispose();


                     // The printed form can be attached only for the "SchülerBewegung" definition.
                     // The question uses "den" for exactly one data row and "die" otherwise.
                     if (editorData.Formular.Definition == "SchülerBewegung")
                     {
                         if(DXMessageBox.Show(this, $"Möchten Sie das Dokument an {(editorData.DataSource.Cells.Length == 1 ? "den": "die")} Schüler anhängen?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question)== MessageBoxResult.Yes)
                         {
                             // Attach sends the current editor document, not the merged output.
                             this.Attach();
                         }

                     }
             });

            CommandClose = new ActionCommand(p =>
            {
                this.Close();
            });

            CommandAbout = new ActionCommand(p =>
            {
                AboutDialog window = new AboutDialog();
                // Shows the version, the system flag and the name from formularId, plus the start
                // arguments serialized as indented JSON.
                window.InfoData = "ValreRix Word-Version:\t" + Assembly.GetExecutingAssembly().GetName().Version.ToString()
                                    + "\nSystem-Formular:\t" + (formularId.IsSystem ? "ja" : "nein")
                                    + "\nFormularname:\t\t" + formularId.Name
                                    + "\n\nÜbergebene Parameter:\n"
                                    + JsonConvert.SerializeObject(args, Formatting.Indented);
                window.Owner = this;
                window.ShowDialog();
            });

            // German culture is set for the UI thread and copied into the window's Language, so
            // WPF formats numbers and dates in bindings the German way.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de");
            Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);




            this.uriBase = uriBase;
        }



        /// <summary>
        /// When true, OnClosing skips the unsaved-changes prompt.
        /// </summary>
        public bool ForceClose { get; set; } = false;


        private void LoadData()
        {
            // The root stays disabled until the dispatcher callback at the end of this method has
            // updated the images.
            root.IsEnabled = false; //damit für ein Schreiben-Eintrag keine Aktionen gemacht werden.

            formularId = editorData.FormularId;


            // Each field gets the value from the first data row whose header equals the field's
            // expression; picture fields get an empty text instead. A non-picture expression
            // missing from the headers gives index -1 and fails, so every such expression must be
            // a header.
            EmpfängerFeldInhalt = new EmpfängerFeldInhalt()
            {

                FeldInhaltsgruppen = editorData.Feldgruppen.Select(gruppe =>
                {
                    return new FeldInhaltsgruppe
                    {
                        Name = gruppe.Name,
                        FeldInhalte = gruppe.Felder.Select(feld =>
                   {
                       var feldinhalt = new FeldInhalt();
                       feldinhalt.Feld = feld;

                       feldinhalt.Inhalt = feld.Type != typeof(Picture).Name ? editorData.DataSource.Cells[0][new List<string>(editorData.DataSource.Headers).IndexOf(feld.Expression)]?.ToString() : string.Empty;

                       return feldinhalt;

                   }).ToArray(),

                        RestFeldInhalte = gruppe.RestFelder.Select(feld =>
                   {
                       var feldinhalt = new FeldInhalt();
                       feldinhalt.Feld = feld;

                       feldinhalt.Inhalt = feld.Type != typeof(Picture).Name ? editorData.DataSource.Cells[0][new List<string>(editorData.DataSource.Headers).IndexOf(feld.Expression)]?.ToString() : string.Empty;

                       return feldinhalt;

                   }).ToArray()
                    };

                }).ToArray()

            };

            // Raised by hand because the property is a plain auto-property, and bindings would
            // otherwise keep showing the old field list.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmpfängerFeldInhalt"));

            Presenter.SetFormular(editorData.Formular, editorData.TemplateFormular);

            // The letterhead page is hidden for the "Schule" definition and shown for all others.
            if (editorData.Formular.Definition == "Schule")
            {
                ribbonPageBriefbogen.IsVisible = false;
            }
            else
            {
                ribbonPageBriefbogen.IsVisible = true;
            }

            // The letterhead is offered only for a form without stored content and when
            // Args.IsNeuÄndern is false. The message box is the last condition, so it appears only
            // when the first two hold.
            if(editorData.Formular.Daten == null && !Args.IsNeuÄndern && DXMessageBox.Show(this, "Möchten Sie den Briefbogen verwenden?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Presenter.AttachTemplate();
            }
            //update the datasource is necessary for the area between header and body
            Presenter.DataSource = editorData.DataSource;


            UpdateTitle();

            // Queued so the images are refreshed and the UI re-enabled after the current load
            // work. The inner queued call then activates and focuses the window.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Presenter.UpdateImages();
                root.IsEnabled = true;


                //wird benötigt, damit nach der LadenAnimation das Programm sichtbar wird.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Activate();
                    // Setting Topmost to true and back to false brings the window to the front
                    // without keeping it above other windows.
                    this.Topmost = true;
                    this.Topmost = false;
                    this.Focus();
                }));

            }));

        }

        /// <summary>
        /// Compares the lengths first, then goes byte by byte and returns false at the first
        /// difference. Two empty arrays count as equal.
        /// </summary>
        bool IsSame(byte[] daten1, byte[] daten2)
        {
            if (daten1.Length == daten2.Length)
            {
                for (int i = 0; i < daten1.Length; i++)
                {
                    if (daten1[i] != daten2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        void UpdateTitle()
        {
            Title = appTitle + " - " + formularId.Name;
        }

        void SaveOrSaveAs(Action success, Action<Exception> error = null)
        {
            // A system form is saved through the dialog under a new name when Args.IsNeuÄndern is
            // false. Every other case is put back under the current formularId.Name.
            if (this.formularId.IsSystem && !this.Args.IsNeuÄndern)
            {
                SaveAs(success, error);
            }
            else
            {
                Save(success);

            }
        }

        void Save(Action success, Action<Exception> error = null)
        {
            this.Save(this.formularId.Name, success, error);
        }

        void Save(string name, Action success, Action<Exception> error = null)
        {
            // The payload is built first, then Args.Name is set so that Args carries the target
            // name when it is turned into request parameters.
            var s = JsonConvert.SerializeObject(SaveToFormular());

            Args.Name = name;

            
            // The callback runs on a successful PUT. It clears Modified so closing no longer
            // prompts, and marks the form non-system under the new name so later saves skip the
            // dialog. It then clears NewName, refreshes the title and calls success.
            WebHelper.Put(uriBase, "putformular", (new Dictionary<string, string>()).AddObject(Args), s, content =>
             {
                 richEditControl1.Modified = false;
                 this.formularId.IsSystem = false;
                 this.formularId.Name = name;
                 this.Args.NewName = null;
                 UpdateTitle();
                 success();
             }, error);
        }

        void SaveAs(Action success, Action<Exception> error = null)
        {
            // Cancelling the dialog skips saving, and success is not called.
            var dialog = new SaveAsDialog(this.uriBase, this.Args, this.formularId) { Owner = this, Icon=this.Icon };
            if (dialog.ShowDialog() == true)
            {
                Save(dialog.DokumentName, success, error);
            }
        }


        Formular SaveToFormular()
        {
            // Definition and Version are copied from the loaded form and the type is fixed to
            // .docx; only Daten reflects the edits.
            return new Formular
            {
                Daten = Presenter.Save(),
                Definition = editorData.Formular.Definition,
                Dateityp = ".docx",
                Version = editorData.Formular.Version
            };
        }

        void Attach()
        {
            // Sends the same payload as a save to the "attachformular" endpoint with the current
            // Args. The success callback is empty and no error handler is given.
            var s = JsonConvert.SerializeObject(SaveToFormular());
            WebHelper.Put(uriBase, "attachformular", (new Dictionary<string, string>()).AddObject(Args), s, content =>
            {
             }, null);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Prompts only when there are unsaved edits and ForceClose is false. Cancel stops the
            // closing, and No closes without saving.
            if (!ForceClose && richEditControl1.Modified)
            {
                var result = DXMessageBox.Show(this, "Möchten Sie die Änderungen speichern, die Sie an der Vorlage vorgenommen haben?", "Frage", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (result == MessageBoxResult.Yes)
                {
                    // Closing is held back while saving, and the success callback clears e.Cancel.
                    // When Args.IsNeuÄndern is set, the form is saved under its current name
                    // without the system-form check.
                    e.Cancel = true;
                    if (Args.IsNeuÄndern)
                    {
                        Save(() => e.Cancel = false);
                    }
                    else
                    {
                        SaveOrSaveAs(() => e.Cancel = false);
                    }
                }

            }

        }

        private void InsertMergefield(string expression)
        {
            // Deletes the selected text and creates the field at the caret inside one update of
            // the selection's sub-document. Update makes the field show its result right away.
            var subDocument = richEditControl1.Document.Selection.BeginUpdateDocument();
            subDocument.Delete(richEditControl1.Document.Selection);
            var field = subDocument.Fields.Create(richEditControl1.Document.CaretPosition, "MERGEFIELD " + expression);
            field.Update();
            richEditControl1.Document.Selection.EndUpdateDocument(subDocument);

            this.richEditControl1.Focus();

        }

        private void InsertPictureField(string expression, double width, double height)
        {

            // Builds a text box at the caret holding an INCLUDEPICTURE field whose empty quoted
            // path contains a nested MERGEFIELD, so the picture source comes from the merged
            // record.
            var subDocument = richEditControl1.Document.CaretPosition.BeginUpdateDocument();
            // Creates the 'Includepicture' field.
            string includePictureField = string.Format("INCLUDEPICTURE \"\"");
            string mergeField = string.Format("MERGEFIELD {0}", expression);

            var shape = subDocument.Shapes.InsertTextBox(richEditControl1.Document.CaretPosition);
            var includeFeld = shape.TextBox.Document.Fields.Create(shape.TextBox.Document.Range.Start, includePictureField);
            // The nested field is placed one character past "INCLUDEPICTURE ", that is between the
            // two quotes. With the field code starting at 0, 15 characters plus 1 gives position
            // 16, right after the opening quote.
            shape.TextBox.Document.Fields.Create(shape.TextBox.Document.CreatePosition(includeFeld.CodeRange.Start.ToInt() + "INCLUDEPICTURE ".Length + 1), mergeField);

            // The size is in the document unit, centimetres as set in the constructor, matching
            // the values computed in CommandAddFeld.
            shape.Size = new System.Drawing.SizeF((float)width, (float)height);

            shape.RelativeHorizontalPosition = ShapeRelativeHorizontalPosition.Column;
            shape.RelativeVerticalPosition = ShapeRelativeVerticalPosition.Paragraph;
            // Zero margins let the picture fill the text box exactly.
            shape.TextBox.MarginTop = 0;
            shape.TextBox.MarginLeft = 0;
            shape.TextBox.MarginRight = 0;
            shape.TextBox.MarginBottom = 0;

            // The wrap command acts on the current selection, so the selection is moved to the
            // shape and the user's selection is restored afterwards.
            var temp = richEditControl1.Document.Selection;
            richEditControl1.Document.Selection = shape.Range;
            SetFloatingObjectTopAndBottomTextWrapTypeCommand command = new SetFloatingObjectTopAndBottomTextWrapTypeCommand(richEditControl1);
            command.Execute();
            richEditControl1.Document.Selection = temp;

            richEditControl1.Document.CaretPosition.EndUpdateDocument(subDocument);


            // Updated after EndUpdateDocument so the field is evaluated with the nested merge
            // field already in place.
            includeFeld.Update();
            this.richEditControl1.Focus();

        }

        private void richEditControl1_StartHeaderFooterEditing(object sender, HeaderFooterEditingEventArgs e)
        {
            // The header/footer category and its Design page are shown while a header or footer is
            // being edited, and hidden again when editing ends.
            this.catHeaderFooterTools.IsVisible = true;
            ribbonControl1.SelectedPage = pageHeaderFooterToolsDesign;
        }

        private void richEditControl1_FinishHeaderFooterEditing(object sender, HeaderFooterEditingEventArgs e)
        {
            this.catHeaderFooterTools.IsVisible = false;
        }

        private void richEditControl1_SelectionChanged(object sender, EventArgs e)
        {
            // Visibility changes only when it differs, and a tab is selected only when its
            // category appears. Moving around inside a table therefore does not keep jumping back
            // to the table tab.
            var showTable = richEditControl1.IsSelectionInTable();
            if (catTableTools.IsVisible != showTable)
            {
                catTableTools.IsVisible = showTable;
                if (showTable)
                {
                    ribbonControl1.SelectedPage = pageTableToolsDesign;
                }
            }

            var showPicture = richEditControl1.IsFloatingObjectSelected;
            if (catPictureTools.IsVisible != showPicture)
            {
                catPictureTools.IsVisible = showPicture;
                if (showPicture)
                {
                    ribbonControl1.SelectedPage = pagePictureToolsFormat;
                }
            }
        }

        /// <summary>
        /// Set in LoadData and bound through DataContext = this.
        /// </summary>
        public EmpfängerFeldInhalt EmpfängerFeldInhalt { get; set; }
        public ICommand CommandOpen { get; }

        public ICommand CommandInsertDocument { get; }

        public ICommand CommandAddFeld { get; }

        public ICommand CommandSave { get; }

        public ICommand CommandSaveAs { get; }

        public ICommand CommandPrint { get; }

        public ICommand CommandPrintMailMerge { get; }

        public ICommand CommandClose { get; }

        public ICommand CommandAbout { get; }

        public ICommand CommandBriefbogenDetach { get; }

        public ICommand CommandBriefbogenAttach { get; }

        public DxRichEditPresenter Presenter { get; }

        /// <summary>
        /// Raised from the Loaded handler once LoadData has returned.
        /// </summary>
        public event EventHandler Ready;

        /// <summary>
        /// Gibt die übergebenen Parameter wieder (Entspricht der alten TAN).
        /// </summary>
        public FormularClientEditorArgs Args { get; }

        public PostQueue PostQueue { get; }
    }
}
