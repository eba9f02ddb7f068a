// Example host: does MMC's part for the snap-in and no more. It creates the snap-in (MainInterface),
// initializes it, and takes commands on standard input, one a line, printing what MMC would show.
// Its calls into the snap-in run on one thread with a Windows Forms message loop, so that the
// snap-in's message boxes, input boxes and windows show and answer as they would in MMC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;
using View = Microsoft.ManagementConsole.View;

static class MmcHost
{
    static SnapIn snapIn;
    static Control ui;
    /// <summary>
    /// The view opened last. The viewaction, select and selaction commands use it, so before any
    /// view is open they fail, and Run catches and prints the error.
    /// </summary>
    static View view;
    /// <summary>
    /// Nodes already expanded. The expand command calls DoExpand and RunInvoked only the first time
    /// for a node; after that it only lists the node's children.
    /// </summary>
    static readonly HashSet<ScopeNode> expanded = new HashSet<ScopeNode>();

    [STAThread]
    static void Main()
    {
        // Creating the control makes its handle on this thread, which Invoke from the reader
        // thread needs. Application.Run then pumps this thread's messages, so invoked commands and
        // the snap-in's dialogs run here.
        ui = new Control();
        ui.CreateControl();
        snapIn = new MainInterface();
        snapIn.Initialize();
        // ReadLine blocks, so reading gets its own thread. Because it is a background thread, it
        // does not keep the process alive after the message loop ends.
        new Thread(ReadCommands) { IsBackground = true }.Start();
        Application.Run();
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string command = line.Trim();
            // Invoke waits for Run to finish, so commands run one at a time and in input order.
            // Blank lines are skipped, so words[0] always exists in Run.
            if (command.Length > 0) ui.Invoke((MethodInvoker)(() => Run(command)));
        }
        // On quit or at the end of input, the message loop is ended on its own thread, which lets
        // Main return.
        ui.Invoke((MethodInvoker)Application.ExitThread);
    }

    static void Run(string line)
    {
        // A missing argument makes words[1] or words[2] throw, and a word that is not a number
        // makes int.Parse throw; the catch below reports both.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "tree":
                    PrintTree();
                    break;
                case "expand":
                    ScopeNode node = Node(words[1]);
                    if (expanded.Add(node))
                    {
                        node.DoExpand();
                        // RunInvoked is given up to five seconds after the expansion, before the
                        // children are listed.
                        snapIn.RunInvoked(TimeSpan.FromSeconds(5));
                    }
                    foreach (ScopeNode child in node.Children) Console.WriteLine("[" + Number(child) + "] " + child.DisplayName);
                    break;
                case "action":
                    // The action name is every word from the third on, joined by single spaces:
                    // "action 1 Specify UNC Path" runs that action on node 1.
                    Node(words[1]).DoAction(Find(Node(words[1]).ActionsPaneItems, Rest(words, 2)));
                    break;
                case "view":
                    // View numbers start at 1, as tree prints them: "view 4 2" opens index 1. Only
                    // a number above the count is caught here; 0 or less fails in Open and is
                    // reported by the catch.
                    if (Node(words[1]).ViewDescriptions.Count < int.Parse(words[2])) Console.WriteLine("node " + words[1] + " has no view " + words[2]);
                    else Open(Node(words[1]), int.Parse(words[2]) - 1);
                    break;
                case "viewaction":
                    view.DoAction(Find(view.ActionsPaneItems, Rest(words, 1)));
                    PrintView();
                    break;
                case "select":
                    // Rows are numbered from 0, as PrintView prints them. A MessageView fails this
                    // cast.
                    MmcListView list = (MmcListView)view;
                    list.Select(words.Skip(1).Select(i => list.ResultNodes[int.Parse(i)]));
                    Console.WriteLine("selection actions: " + Names(list.SelectionData.ActionsPaneItems));
                    break;
                case "selaction":
                    view.DoSelectionAction(Find(view.SelectionData.ActionsPaneItems, Rest(words, 1)));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("The snap-in reported an error: " + e.GetBaseException());
        }
        // This runs after every command, failed ones included. A node the snap-in asked to select
        // through View.SelectScopeNode is announced and its first view opened, and the request is
        // cleared first so it is handled only once.
        ScopeNode selected = snapIn.SelectedScopeNode;
        if (selected != null)
        {
            snapIn.SelectedScopeNode = null;
            Console.WriteLine("selected [" + Number(selected) + "] " + selected.DisplayName);
            if (selected.ViewDescriptions.Count > 0) Open(selected, 0);
        }
    }

    static void Open(ScopeNode node, int index)
    {
        Console.WriteLine("view: " + node.ViewDescriptions[index].DisplayName);
        view = View.Open(node, node.ViewDescriptions[index]);
        PrintView();
    }

    static void PrintView()
    {
        MessageView message = view as MessageView;
        if (message != null)
        {
            Console.WriteLine(message.Title);
            Console.WriteLine(message.BodyText);
            return;
        }
        MmcListView list = (MmcListView)view;
        Console.WriteLine(string.Join("\t", list.Columns.Select(c => c.Title)));
        for (int i = 0; i < list.ResultNodes.Count; i++)
            Console.WriteLine("[" + i + "] " + string.Join("\t", new[] { list.ResultNodes[i].DisplayName }.Concat(list.ResultNodes[i].SubItemDisplayNames)));
        Console.WriteLine("actions: " + Names(list.ActionsPaneItems));
    }

    static void PrintTree()
    {
        // Listing the walk once lets IndexOf give each node the same number that Node and Number
        // use. Depth is the number of parents up to the root.
        List<ScopeNode> all = Walk(snapIn.RootNode).ToList();
        foreach (ScopeNode node in all)
        {
            int depth = 0;
            for (ScopeNode p = node.Parent; p != null; p = p.Parent) depth++;
            Console.WriteLine(new string(' ', 2 * depth) + "[" + all.IndexOf(node) + "] " + node.DisplayName
                + (node.ViewDescriptions.Count > 0 ? "  views: " + string.Join(", ", node.ViewDescriptions.Select((d, i) => (i + 1) + " " + d.DisplayName)) : "")
                + (node.ActionsPaneItems.Count > 0 ? "  actions: " + Names(node.ActionsPaneItems) : ""));
        }
    }

    static IEnumerable<ScopeNode> Walk(ScopeNode node)
    {
        // The walk is preorder: a node, then each child's whole subtree in turn. The root is 0 and
        // its first child is 1. A node added anywhere shifts the numbers of every node after it,
        // so numbers from an earlier tree may point elsewhere.
        return new[] { node }.Concat(node.Children.SelectMany(Walk));
    }

    /// <summary>
    /// A number past the end throws in ElementAt, and Run catches it.
    /// </summary>
    static ScopeNode Node(string number) { return Walk(snapIn.RootNode).ElementAt(int.Parse(number)); }

    static int Number(ScopeNode node) { return Walk(snapIn.RootNode).ToList().IndexOf(node); }

    static string Rest(string[] words, int from) { return string.Join(" ", words.Skip(from)); }

    static string Names(List<ActionsPaneItem> items) { return string.Join(", ", items.Cast<Action>().Select(a => a.DisplayName)); }

    static Action Find(List<ActionsPaneItem> items, string name)
    {
        // Every item is cast to Action, so an item of another type throws here. The name must
        // match exactly, case included.
        Action action = items.Cast<Action>().FirstOrDefault(a => a.DisplayName == name);
        if (action == null) throw new ArgumentException("no action named " + name);
        return action;
    }
}
