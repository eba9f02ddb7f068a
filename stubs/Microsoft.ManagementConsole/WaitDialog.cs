// Stand-in for MMC 3.0's managed library: the wait dialog (see SnapIn.cs). It has no window: once
// DisplayDelay has passed it prints its title and status text, and ShowDialog blocks until
// CompleteDialog or Dispose.
using System;
using System.Threading;

namespace Microsoft.ManagementConsole.Advanced
{
    public class WaitDialog : IDisposable
    {
        private readonly ManualResetEvent closed = new ManualResetEvent(false);

#pragma warning disable 67 // raised by the user's Cancel button, which this stand-in has not
        public event EventHandler Cancel;
#pragma warning restore 67
        public TimeSpan DisplayDelay { get; set; }
        public string Title { get; set; }
        public string StatusText { get; set; }
        public bool CanCancel { get; set; }

        public void ShowDialog()
        {
            if (closed.WaitOne(DisplayDelay)) return;
            Console.WriteLine(Title + ": " + StatusText);
            closed.WaitOne();
        }

        public void CompleteDialog() { closed.Set(); }

        public void Dispose() { closed.Set(); }
    }
}
