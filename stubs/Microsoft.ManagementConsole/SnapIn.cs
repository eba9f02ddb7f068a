// Stand-in for MMC 3.0's managed library (Microsoft.ManagementConsole.dll), which MMC, a Windows
// host program, loads from the GAC. It holds only what the snap-in calls, plus the few public
// members that a host (examples/MmcHost, the tests) needs to drive it as MMC would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid) { Guid = guid; }
        public string Guid { get; private set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Vendor { get; set; }
    }

    public abstract class SnapIn
    {
        private ScopeNode rootNode;
        private readonly BlockingCollection<KeyValuePair<Delegate, object[]>> invoked = new BlockingCollection<KeyValuePair<Delegate, object[]>>();

        public List<Image> SmallImages { get; } = new List<Image>();

        public ScopeNode RootNode
        {
            get { return rootNode; }
            set { rootNode = value; value.Attach(null, this); }
        }

        /// <summary>The node that a view asked the host to select; the host clears it.</summary>
        public ScopeNode SelectedScopeNode { get; set; }

        protected virtual void OnInitialize() { }

        /// <summary>Host: loads the snap-in.</summary>
        public void Initialize() { OnInitialize(); }

        /// <summary>Queues the call for the snap-in's own thread, where the host runs it.</summary>
        public void BeginInvoke(Delegate method, object[] args)
        {
            invoked.Add(new KeyValuePair<Delegate, object[]>(method, args));
        }

        /// <summary>Host, on the snap-in's thread: waits up to wait for a queued call, then runs
        /// every queued call; false when none came.</summary>
        public bool RunInvoked(TimeSpan wait)
        {
            KeyValuePair<Delegate, object[]> call;
            if (!invoked.TryTake(out call, wait)) return false;
            do { call.Key.DynamicInvoke(call.Value); } while (invoked.TryTake(out call));
            return true;
        }
    }

    public class AsyncStatus
    {
        public string Title { get; set; }
    }

    public class SyncStatus { }

    [Flags]
    public enum StandardVerbs { None = 0, Refresh = 1, Properties = 2 }

    public class ActionsPaneItem
    {
        public object Tag { get; set; }
    }

    public class Action : ActionsPaneItem
    {
        public Action(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int ImageIndex { get; set; }
    }
}
