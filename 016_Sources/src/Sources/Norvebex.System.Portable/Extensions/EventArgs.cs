/*
 * Event data carrying a single Guid, fixed at construction.
 */
namespace System
{
    public class GuidEventArgs : EventArgs
    {
        public GuidEventArgs(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
