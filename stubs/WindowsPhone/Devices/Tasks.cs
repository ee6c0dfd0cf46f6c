// Stand-in for Microsoft.Phone.Tasks and Microsoft.Phone.Marketplace: choosers answered by the host, and the store.
using System;
using System.IO;
using System.Windows.Threading;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }

        /// <summary>Fills in the host's answer: a chosen file, or null when the user cancelled.</summary>
        internal virtual void Answer(string file)
        {
            TaskResult = file == null ? TaskResult.Cancel : TaskResult.OK;
        }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; private set; }
        public string OriginalFileName { get; private set; }

        internal override void Answer(string file)
        {
            base.Answer(file);
            if (file != null)
            {
                ChosenPhoto = File.OpenRead(file);
                OriginalFileName = file;
            }
        }
    }

    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs, new()
    {
        private static readonly object s_Lock = new object();
        private static ChooserBase<TTaskEventArgs> s_Open;

        public event EventHandler<TTaskEventArgs> Completed;

        /// <summary>Opens the chooser, which then waits for the host's Answer.</summary>
        public virtual void Show()
        {
            lock (s_Lock)
                s_Open = this;
        }

        /// <summary>
        /// Host: the user picks this file in the open chooser, or cancels it (null). Completed is
        /// raised on the UI thread. Returns false, doing nothing, when no chooser is open.
        /// </summary>
        public static bool Answer(string file)
        {
            ChooserBase<TTaskEventArgs> task;
            TTaskEventArgs args = new TTaskEventArgs();
            lock (s_Lock)
            {
                if ((task = s_Open) == null)
                    return false;
                args.Answer(file); // opens the file first: a bad path leaves the chooser open
                s_Open = null;
            }
            Dispatcher.UI.BeginInvoke(() => task.Completed?.Invoke(task, args));
            return true;
        }
    }

    public sealed class CameraCaptureTask : ChooserBase<PhotoResult> { }

    public sealed class PhotoChooserTask : ChooserBase<PhotoResult> { }

    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("phone: marketplace detail page");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        /// <summary>The app is never bought here, so it always runs as a trial.</summary>
        public bool IsTrial() => true;
    }
}
