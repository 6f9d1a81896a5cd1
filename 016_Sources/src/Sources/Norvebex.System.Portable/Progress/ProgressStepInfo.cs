/*
 * Splits a progress range into equal steps and reports the percentage done after each finished
 * step. It keeps the current step and the last step description, so sub-progress for the running
 * step is mapped onto that step's share of the range.
 */
namespace System
{
    public class ProgressStepInfo
    {
        private readonly IProgressInfo progressInfo;
        private readonly int stepCount;
        private int currentStep;
        private string description;

        public ProgressStepInfo(IProgressInfo progressInfo, int stepCount)
        {
            this.progressInfo = progressInfo;
            this.stepCount = stepCount;

            // With no steps there is nothing to wait for, so 100 is reported at once.
            if (stepCount == 0)
            {
                progressInfo.ReportProgress(100);
            }
        }

        public void ReportStepBegin(string description)
        {
            this.description = description;
            progressInfo.SetDescription(description);
        }

        public void ReportStepFinished()
        {
            // Finish calls beyond stepCount are ignored, so progress never passes 100.
            if (currentStep < stepCount)
            {
                currentStep++;
                // Example: with 3 steps, the second finish reports (int)(2/3*100) = 66.
                progressInfo.ReportProgress((int)(((float)currentStep / (float)stepCount) * 100));
            }
        }

        public bool IsCancelled => progressInfo.IsCancelled;

        public ProgressStepInfo CreateSubSteps(int subStepCount)
        {
            return new ProgressStepInfo(CreateSubProgress(), subStepCount);
        }

        public IProgressInfo CreateSubProgress()
        {
            // Covers the current step's share of the range. With 4 steps and currentStep 1 it
            // spans 25 to 50, labelled with the last step description.
            return new SubProgressInfo(progressInfo, (int)(((float)currentStep / (float)stepCount) * 100), (int)(((float)(currentStep + 1) / (float)stepCount) * 100), description);
        }
    }
}
