/*
 * Maps a child's 0–100 progress onto the range progressFrom to progressTo of its parent, and
 * prefixes the child's descriptions with the parent's label. The cancel flag and the cancelled
 * state pass straight through to the parent. Nested steps and sub-progress are built on this
 * object, so the ranges compose down the chain.
 */
namespace System
{
    public class SubProgressInfo : IProgressInfo
    {
        private readonly IProgressInfo parent;
        private readonly string descriptionParent;
        private readonly int progressFrom;
        private readonly int progressTo;

        public SubProgressInfo(IProgressInfo parent, int progressFrom, int progressTo, string descriptionParent = null)
        {
            this.parent = parent;
            this.descriptionParent = descriptionParent;
            this.progressFrom = progressFrom;
            this.progressTo = progressTo;
            // Shows the parent's label at once, or sends null upward when there is none.
            SetDescription(null);
        }

        #region IProgressInfo Members

        public void SetDescription(string description)
        {
            // Example: parent label "Import" with "Rows" gives "Import -> Rows". When only one of
            // the two is present, that one is used alone.
            parent.SetDescription(!string.IsNullOrWhiteSpace(descriptionParent) && !string.IsNullOrWhiteSpace(description)
                ? $"{descriptionParent} -> {description}"
                : !string.IsNullOrWhiteSpace(descriptionParent) ? descriptionParent : description);
        }

        public void ReportProgress(int progress)
        {
            float range = progressTo - progressFrom;
            // Example: range 20 to 40 with the child reporting 50 gives 0.5 * 20 = 10, so the
            // parent receives 30. Values outside 0 to 100 are not clamped.
            float percent = ((progress / 100f) * range);
            parent.ReportProgress(progressFrom + (int)percent);
        }

        public void SetCanCancel(bool canCancel)
        {
            parent.SetCanCancel(canCancel);
        }

        public bool IsCancelled => parent.IsCancelled;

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
