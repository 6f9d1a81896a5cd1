/*
 * Returns a value from work run through IMessageQueue.Invoke by capturing it in a local. This is
 * correct only if Invoke has run the action by the time it returns; otherwise default(TResult)
 * comes back.
 */
using System;

namespace System
{
    public static class MessageQueueHelper
    {
        public static TResult Invoke<TResult>(this IMessageQueue queue, Func<TResult> action)
        {
            TResult result = default;

            queue.Invoke(() => result = action.Invoke());

            return result;
        }
    }
}
