/*
 * Carries a PDF address together with a token and an instance GUID.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class PdfPrinterArgs
    {
        public string PdfUrl { get; set; }
        public Guid Token { get; set; }
        public Guid InstanceId { get; set; }
    }
}
