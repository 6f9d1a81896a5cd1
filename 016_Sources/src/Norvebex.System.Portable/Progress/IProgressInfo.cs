/*
 * Contract for reporting a task's description, progress and cancellation. It can also split the
 * work into steps or into nested ranges of progress.
 */
namespace System
{
    public interface IProgressInfo
    {
        void SetDescription(string description);
        void ReportProgress(int progress);
        void SetCanCancel(bool canCancel);

        bool IsCancelled
        {
            get;
        }

        ProgressStepInfo CreateSteps(int stepCount);
        IProgressInfo CreateSubProgress(int progressFrom, int progressTo, string description = null);
    }
}
