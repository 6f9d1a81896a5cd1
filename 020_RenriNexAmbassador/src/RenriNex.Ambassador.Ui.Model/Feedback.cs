using System;

namespace RenriNex.ViewModels
{
    /// <summary>
    /// Eine Rückmeldung an den Client (<see cref="ServerFeedback"/>): Do() meldet Done.
    /// </summary>
    public class Feedback : IFeedback
    {
        public event EventHandler Done;

        public void Do()
        {
            Done?.Invoke(this, EventArgs.Empty);
        }
    }
}
