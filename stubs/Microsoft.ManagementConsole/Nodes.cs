// Stand-in for MMC 3.0's managed library: the scope and result nodes (see SnapIn.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    public class Node
    {
        public string DisplayName { get; set; }
        public object Tag { get; set; }
        public int ImageIndex { get; set; }
        public List<string> SubItemDisplayNames { get; } = new List<string>();
    }

    public class ResultNode : Node { }

    public class ScopeNode : Node
    {
        public ScopeNode() { Children = new ScopeNodeCollection(this); }

        public ScopeNode Parent { get; private set; }
        public SnapIn SnapIn { get; private set; }
        public int SelectedImageIndex { get; set; }
        public ScopeNodeCollection Children { get; private set; }
        public List<ViewDescription> ViewDescriptions { get; } = new List<ViewDescription>();
        public List<ActionsPaneItem> ActionsPaneItems { get; } = new List<ActionsPaneItem>();

        internal void Attach(ScopeNode parent, SnapIn snapIn)
        {
            Parent = parent;
            SnapIn = snapIn;
            foreach (ScopeNode child in Children) child.Attach(this, snapIn);
        }

        /// <summary>
        /// In this stub these run only when a host calls DoExpand or DoAction below, which MMC's
        /// library does not offer; in MMC the console itself calls them when the user expands a
        /// node or picks an action.
        /// </summary>
        protected virtual void OnExpand(AsyncStatus status) { }
        protected virtual void OnAction(Action action, AsyncStatus status) { }

        /// <summary>Host: the user expands the node.</summary>
        public void DoExpand() { OnExpand(new AsyncStatus()); }

        /// <summary>Host: the user runs one of the node's actions.</summary>
        public void DoAction(Action action) { OnAction(action, new AsyncStatus()); }
    }

    public class ScopeNodeCollection : Collection<ScopeNode>
    {
        private readonly ScopeNode owner;
        internal ScopeNodeCollection(ScopeNode owner) { this.owner = owner; }

        protected override void InsertItem(int index, ScopeNode item)
        {
            base.InsertItem(index, item);
            item.Attach(owner, owner.SnapIn);
        }
    }

    public class SelectedNodeCollection : List<ResultNode> { }
}
