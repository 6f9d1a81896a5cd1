/*
 * An optional backup path; when it is set, ImportMandantViewModel skips its file dialog and does
 * not delete the file.
 */
using RenriNex.ValreRix.Platform;
using System.IO;
using Users = RenriNex.ValreRix.Administration.UserServerHelper;

namespace RenriNex.ValreRix.Administration
{
    public class ImportMandantWorkflowArgs : IWorkflowArgs
    {
        public string Path { get; set; }
    }
}
