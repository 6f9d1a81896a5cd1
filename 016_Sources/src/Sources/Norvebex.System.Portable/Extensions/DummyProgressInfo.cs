/*
 * Progress sink that discards descriptions, progress values and cancel settings, and never reports
 * cancellation. Steps and sub-progress are still built on it, so code written against
 * IProgressInfo runs unchanged.
 */
namespace System
{
    public class DummyProgressInfo : IProgressInfo
    {
        #region IProgressInfo Members

        public void SetDescription(string description) { }

        public void ReportProgress(int progress) { }

        public void SetCanCancel(bool canCancel) {}

        public bool IsCancelled => false;

        public ProgressStepInfo CreateSteps(int stepCount)
        {
            return new ProgressStepInfo(this, stepCount);
        }

        public IProgressInfo CreateSubProgress(int progressFrom, int progressTo, string description)
        {
            return new SubProgressInfo(this, progressFrom, progressTo, description);
        }

        #endregion
    }
}
