/*
 * Routes SynchronizationContext work onto a MessageQueue: Post goes through BeginInvoke and Send
 * through Invoke, so continuations captured on this context run via that queue.
 */
using System.Threading;

namespace RenriNex.Remoting.Server
{
    public class RemotingSynchronizationContext : SynchronizationContext
    {
        private readonly MessageQueue messageQueue;

        public RemotingSynchronizationContext(MessageQueue messageQueue)
        {
            this.messageQueue = messageQueue;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.messageQueue.BeginInvoke(() => d.Invoke(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            this.messageQueue.Invoke(() => d.Invoke(state));
        }
    }
}
