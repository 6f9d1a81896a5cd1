namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Interface für Batching-Methodenaufrufe
    /// </summary>
    public interface IBatchable
    {
        /// <summary>
        /// Callers bracket a group of calls with BeginBatch and EndBatch.
        /// </summary>
        void BeginBatch();

        void EndBatch();
    }
}
