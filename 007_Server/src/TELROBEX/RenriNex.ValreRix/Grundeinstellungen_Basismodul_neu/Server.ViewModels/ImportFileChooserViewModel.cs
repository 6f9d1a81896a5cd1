/*
 * First step of the student import. The user picks a file, it is loaded into a DataTable stored on
 * ImportSchülerContext.Table, and the wizard advances. Excel files go through OLE DB and read the
 * first table listed in the workbook schema. CSV files are parsed with GenericParser, with the
 * delimiter guessed from the first line and the encoding detected with Ude. The uploaded file is
 * deleted in the finally block, whether loading succeeded, failed or the type was rejected.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using GenericParsing;
using System.Text;
using System.Data.OleDb;
using System.IO;
using Ude;

namespace RenriNex.ValreRix.Basismodul
{
    public class ImportFileChooserViewModel : ViewViewModel
    {
        public ImportFileChooserViewModel(
            ViewModel owner
            )
            : base(
                  owner
                  )
        {
            this.CommandBrowseBack = new RelayCommand(p => this.Resolve<INavigationService>().BrowseBack());
            // Advances without checking that a table was loaded. The following steps redirect back
            // here when Table is null.
            this.CommandNextPage = new RelayCommand(p => this.Resolve<IGraphEdges>().BrowseNextPage());

            this.CommandChooseFile = new RelayCommand(
                p =>
                {
                    OpenFileDialogModel model = new OpenFileDialogModel(this);
                    // ShowDialog returns a nullable bool, so both false and null skip the import.
                    if (this.Resolve<IDialogService>().ShowDialog(model) == true)
                    {
                        try
                        {
                            // The extension comes from the chosen file name and includes the dot.
                            // The content itself is read from model.Content.Path.
                            var type = Path.GetExtension(model.FileName);
                            if (type.ToLower() == ".xlsx" || type.ToLower() == ".xls")
                            {
                                try
                                {
                                    // hasHeaders true sets HDR=Yes, so the sheet's first row
                                    // becomes the column names.
                                    DataTable t = ExcelData(model.Content.Path, type, true);
                                    // Only one sheet is read, so the user is told which one.
                                    this.Resolve<IDialogService>().ShowMessageBox("Das Blatt \"" + t.TableName + "\" wird zum Einlesen verwendet",
                                            "Hinweis - Excel-Tabellenblatt",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Asterisk
                                        );
                                    this.Resolve<ImportSchülerContext>().Table = t;
                                    this.Resolve<IGraphEdges>().BrowseNextPage();

                                }
                                catch (InvalidOperationException ex)
                                {
                                    // Typical source is a failing OLE DB open, such as a missing
                                    // provider. Its message is shown, and other exceptions are not
                                    // handled here.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        ex.Message,
                                        "Serverseitiger Fehler",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand
                                    );
                                }

                            }
                            else if (type.ToLower() == ".csv")
                            {
                                bool hasTabs = false;
                                // The whole file is read just to inspect its first line.
                                string[] csvInput = File.ReadAllLines(model.Content.Path);
                                if (csvInput.Length != 0)
                                {
                                    // A tab in the header line selects tab as the delimiter,
                                    // otherwise semicolon. For example, "Name\tVorname" becomes
                                    // tab-separated.
                                    hasTabs = csvInput[0].Contains('\t');
                                }

                                // Stays the system default encoding unless the detector reports
                                // one of the three Unicode charsets below.
                                Encoding encoding = Encoding.Default;
                                using (FileStream fs = new FileStream(model.Content.Path, FileMode.Open))
                                {
                                    CharsetDetector cdet = new CharsetDetector();

                                    cdet.Feed(fs);

                                    cdet.DataEnd();

                                    // If detection finds nothing, none of these comparisons match
                                    // and the default is kept.
                                    if (cdet.Charset == "UTF-8")
                                    {
                                        encoding = Encoding.UTF8;
                                    }
                                    if (cdet.Charset == "UTF-16BE")
                                    {
                                        encoding = Encoding.BigEndianUnicode;
                                    }
                                    if (cdet.Charset == "UTF-16LE")
                                    {
                                        encoding = Encoding.Unicode;
                                    }
                                }



                                // The file is opened a third time, now with the detected encoding,
                                // for the actual parse.
                                using (StreamReader sr = new StreamReader(model.Content.Path, encoding))
                                {
                                    using (GenericParserAdapter gp = new GenericParserAdapter(sr))
                                    {
                                        gp.ColumnDelimiter = hasTabs ? '\t' : ';';
                                        gp.FirstRowHasHeader = true;
                                        gp.MaxBufferSize = 4096;
                                        // Caps the rows read at 500, so larger files are cut off
                                        // silently.
                                        gp.MaxRows = 500;
                                        // Double quotes protect delimiters inside a field from
                                        // splitting it.
                                        gp.TextQualifier = '\"';

                                        this.Resolve<ImportSchülerContext>().Table = gp.GetDataTable();
                                        this.Resolve<IGraphEdges>().BrowseNextPage();
                                    }
                                }
                            }
                            else
                            {
                                this.Resolve<IDialogService>().ShowMessageBox(
                                    "Die ausgewählte Datei kann nicht eingelesen werden. Vergewissern Sie sich, dass Sie eine Excel-Datei (.xls oder .xlsx) oder eine .CSV-Datei einlesen.",
                                    "Falsches Dateiformat",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.None
                                    );
                            }
                        }
                        catch (VersionException)
                        {
                            this.Resolve<IDialogService>().ShowMessageBox(
                                "Die gespeicherten Zuordnungen wurden mit einer neueren Programmversion erstellt und können deshalb nicht verwendet werden.",
                                "Fehler",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand
                                );
                        }
                        finally
                        {
                            // Safe to delete here because both paths have fully loaded their data
                            // into a DataTable, and the OLE DB connection is closed before
                            // ExcelData returns.
                            model.Content.DeleteFile();
                        }
                    }
                });
        }

        #region "Commands"

        public ICommand CommandNextPage
        {
            get;
        }

        public ICommand CommandBrowseBack
        {
            get;
        }

        public ICommand CommandChooseFile
        {
            get;
        }
        #endregion

        #region Excel Import

        /// <summary>
        /// Chooses the ACE 12.0 provider for .xlsx and the Jet 4.0 provider for any other
        /// extension. It opens the workbook and takes the first table listed in the schema. When
        /// that name ends with "_", nothing is filled, and an empty table with no TableName is
        /// returned.
        /// </summary>
        public static System.Data.DataTable ExcelData(string filePath, string ext, bool hasHeaders)
        {
            try
            {
                System.Data.DataTable dtexcel = new System.Data.DataTable();
                string HDR = hasHeaders ? "Yes" : "No";
                string strConn;
                if (ext.ToLower() == ".xlsx")    // for > Excel 2007
                    strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath +
                      ";Extended Properties=\"Excel 12.0;HDR=" + HDR + ";IMEX=0\"";
                else
                    strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath +
                      ";Extended Properties=\"Excel 8.0;HDR=" + HDR + ";IMEX=0\"";

                OleDbConnection cnnxls = new OleDbConnection(strConn);
                cnnxls.Open();
                // Rows[0] is the first entry the schema query returns, and it is the only table
                // that is read.
                string tableName = cnnxls
                        .GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" })
                        .Rows[0]["TABLE_NAME"].ToString();

                if (!tableName.EndsWith("_"))
                {
                    // Closing brackets are doubled so a sheet name containing "]" stays inside the
                    // bracketed identifier.
                    string SheetName = "SELECT  * FROM [" + tableName.Replace("]", "]]") + "]";
                    dtexcel.TableName = tableName;
                    OleDbDataAdapter oledbda = new OleDbDataAdapter(SheetName, cnnxls);
                    // Sets the table's locale to the current culture before filling.
                    dtexcel.Locale = System.Globalization.CultureInfo.CurrentCulture;
                    oledbda.Fill(dtexcel);
                }
                cnnxls.Close();
                return dtexcel;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        #endregion
    }
}
