// Stand-in for Microsoft.WindowsAPICodePack.Taskbar (not served here). It has no Windows taskbar
// to drive, so Instance throws PlatformNotSupportedException, as the form expects where the
// taskbar API is unavailable.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState { NoProgress, Indeterminate, Normal, Error, Paused }

    public class TaskbarManager
    {
        public static TaskbarManager Instance
        {
            get { throw new PlatformNotSupportedException("No Windows taskbar is available."); }
        }

        public void SetProgressState(TaskbarProgressBarState state) { }

        public void SetProgressValue(int currentValue, int maximumValue) { }
    }
}
