/*
 * Reports progress only through a volatile stopped flag: Start clears it, Finish sets it and
 * IsCancelled reads it, while caption, percent and Cancel calls change nothing.
 */
namespace App.Events
{
    internal class CancellationFlag: IProgressReporter
    {
        private volatile bool stopped;

        public void Start()
        {
            stopped = false;
        }

        public void SetCaption(string caption)
        {
        }

        public void SetPercent(float percent)
        {
        }

        public void Finish()
        {
            stopped = true;
        }

        public bool IsCancelled
        {
            get
            {
                return stopped;
            }
        }

        public void Cancel()
        {
        }
    }
}
