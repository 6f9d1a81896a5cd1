/*
 * Adds an optional mandant id, the IsNeuÄndern flag, a token and a window id to the form editor
 * arguments.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularClientEditorArgs : FormularEditorWorkflowArgs
    {
        public int? MandantId { get; set; }
        public bool IsNeuÄndern { get; set; }
        public Guid Token { get; set; }
        public Guid WindowId { get; set; }

    }

}
