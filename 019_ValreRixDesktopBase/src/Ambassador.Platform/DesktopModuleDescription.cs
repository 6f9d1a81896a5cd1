/*
 * Defines a module by name and display text, with two shared instances and a list of both.
 */
using System.Collections.Generic;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopModuleDescription
    {
        public DesktopModuleDescription(string moduleName, string displayString)
        {
            this.ModuleName = moduleName;
            this.DisplayString = displayString;
        }

        public string ModuleName { get; }
        public string DisplayString { get; }

        public static readonly DesktopModuleDescription FormularEditor =
            new DesktopModuleDescription("ValreRix.FormularEditor", "ValreRix Word");

        public static readonly DesktopModuleDescription PdfPrinter =
            new DesktopModuleDescription("ValreRix.PdfPrinter", "Renvodor PDF Drucker");

        /// <summary>
        /// Built from fields declared above it, so both entries are already set when the list is
        /// created; moving it up would add nulls.
        /// </summary>
        public static readonly IEnumerable<DesktopModuleDescription> All =
            new List<DesktopModuleDescription>
            {
                FormularEditor,
                PdfPrinter
            };
    }
}
