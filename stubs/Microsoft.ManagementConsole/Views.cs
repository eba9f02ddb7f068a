// Stand-in for MMC 3.0's managed library: the views and their descriptions (see SnapIn.cs).
using System;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    public class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
    }

    [Flags]
    public enum MmcListViewOptions { None = 0, ExcludeScopeNodes = 1 }

    /// <summary>
    /// This stub defines only Report; MMC's MmcListViewMode also has the icon, list and filtered
    /// modes.
    /// </summary>
    public enum MmcListViewMode { Report }

    public enum MessageViewIcon { None, Error }

    public class MmcListViewDescription : ViewDescription
    {
        public MmcListViewOptions Options { get; set; }
    }

    public class MessageViewDescription : ViewDescription { }

    public class MmcListViewColumn
    {
        public MmcListViewColumn(string title, int width) { Title = title; Width = width; }
        public string Title { get; set; }
        public int Width { get; private set; }
        public void SetWidth(int width) { Width = width; }
    }

    public class SelectionData
    {
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public List<ActionsPaneItem> ActionsPaneItems { get; } = new List<ActionsPaneItem>();
        public bool MultiSelection { get; private set; }

        public void Clear() { ActionsPaneItems.Clear(); }

        /// <summary>
        /// This stub keeps only the multi-selection flag and ignores the selection object, help
        /// topic and shared data, which MMC uses for the selection it shows.
        /// </summary>
        public void Update(object selectionObject, bool multiSelection, object helpTopic, object sharedData)
        {
            MultiSelection = multiSelection;
        }
    }

    public class View
    {
        public ScopeNode ScopeNode { get; private set; }
        public List<ActionsPaneItem> ActionsPaneItems { get; } = new List<ActionsPaneItem>();
        public SelectionData SelectionData { get; } = new SelectionData();

        protected virtual void OnInitialize(AsyncStatus status) { }
        protected virtual void OnAction(Action action, AsyncStatus status) { }
        protected virtual void OnSelectionAction(Action action, AsyncStatus status) { }

        /// <summary>Asks the host to make the node the current one and show its first view.</summary>
        public void SelectScopeNode(ScopeNode node) { node.SnapIn.SelectedScopeNode = node; }

        /// <summary>Host: opens the described view of the node.</summary>
        public static View Open(ScopeNode node, ViewDescription description)
        {
            View view = (View)Activator.CreateInstance(description.ViewType);
            view.ScopeNode = node;
            view.OnInitialize(new AsyncStatus());
            return view;
        }

        /// <summary>Host: runs one of the view's actions.</summary>
        public void DoAction(Action action) { OnAction(action, new AsyncStatus()); }

        /// <summary>Host: runs one of the selection's actions.</summary>
        public void DoSelectionAction(Action action) { OnSelectionAction(action, new AsyncStatus()); }
    }

    public class MessageView : View
    {
        public string Title { get; set; }
        public string BodyText { get; set; }
        public MessageViewIcon IconId { get; set; }
    }

    public class MmcListView : View
    {
        public List<MmcListViewColumn> Columns { get; } = new List<MmcListViewColumn> { new MmcListViewColumn("Name", 100) };
        public List<ResultNode> ResultNodes { get; } = new List<ResultNode>();
        public SelectedNodeCollection SelectedNodes { get; } = new SelectedNodeCollection();
        public MmcListViewMode Mode { get; set; }

        protected virtual void OnSelectionChanged(SyncStatus status) { }

        /// <summary>Host: the user selects these rows.</summary>
        public void Select(IEnumerable<ResultNode> nodes)
        {
            SelectedNodes.Clear();
            SelectedNodes.AddRange(nodes);
            OnSelectionChanged(new SyncStatus());
        }
    }
}
