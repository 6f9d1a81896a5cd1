/*
 * Hands out increasing integers starting at 1; the lock makes each increment-and-read atomic.
 */
namespace RenriNex.Remoting.Server
{
    public class ThreadSafeCounter
    {
        private readonly object sync = new object();
        private int counter = 0;

        public int Next()
        {
            lock (sync)
            {
                counter++;
                return counter;
            }
        }
    }
}
