/*
 * Wraps a queue that actions are handed to, either through BeginInvoke or through Invoke.
 */
using System;

namespace System
{
    public interface IMessageQueue
    {
        void BeginInvoke(Action action);
        void Invoke(Action action);
    }
}
