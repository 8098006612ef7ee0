/*
 * Carries an overall progress value, which MainViewModel copies into ProgressValue for the
 * progress bar.
 */
using System;

namespace Setup.Wix.Bootstrapper
{
    public class OverallProgressEventArgs : EventArgs
    {
        public OverallProgressEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress
        {
            get;
        }
    }
}
