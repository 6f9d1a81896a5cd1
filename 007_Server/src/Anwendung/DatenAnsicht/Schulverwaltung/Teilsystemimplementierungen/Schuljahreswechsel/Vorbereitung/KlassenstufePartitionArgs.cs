/*
 * Carries a Klassenstufe and an optional Schuljahr as workflow arguments. They are set directly,
 * from a stage alone (Schuljahr stays null), or copied from a KlassenstufePartition.
 */
using System;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public class KlassenstufePartitionArgs : IWorkflowArgs
    {
        public KlassenstufePartitionArgs()
        { }

        public KlassenstufePartitionArgs(Klassenstufe klassenstufe)
        {
            this.Klassenstufe = klassenstufe;
        }

        public KlassenstufePartitionArgs(KlassenstufePartition ksp)
        {
            this.Klassenstufe = ksp.Klassenstufe;
            this.Schuljahr = ksp.Schuljahr;
        }

        public Klassenstufe Klassenstufe { get; set; }
        public Int32? Schuljahr { get; set; }
    }
}
