/*
 * Fills an MMC report list with the access rules of the directory named by the scope node's
 * display name. Each row is a GroupNode built from one rule. Refresh rebuilds the ResolveSID and
 * GroupMember helpers for the current host, reads the ACL, merges alike rules and adds one row per
 * result. Selection actions show the rights behind a row, list group memberships, or add "Search"
 * scope nodes for the selected account.
 */
using System;
using System.Collections.Generic;
using Microsoft.ManagementConsole.Properties;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.Collections;
using Microsoft.VisualBasic;

namespace Microsoft.ManagementConsole{
	public class ResultsList : MmcListView{
    public ResolveSID rSID;
    private ReadACL rACL= new ReadACL();
    CommonUtils utils = new CommonUtils();
    public GroupMember gMemeber;
     
		public ResultsList()
		{}

		protected override void OnInitialize(AsyncStatus status)
		{
			base.OnInitialize(status);
			
			base.Columns[0].Title = "Group Name";
			base.Columns[0].SetWidth(150);
			
			base.Columns.Add(new MmcListViewColumn("Access Allowed", 90));
			base.Columns.Add(new MmcListViewColumn("Applies to", 90));
			base.Columns.Add(new MmcListViewColumn("Full Control", 75));
			base.Columns.Add(new MmcListViewColumn("Modify", 55));
			base.Columns.Add(new MmcListViewColumn("Read & Exec", 85));
			base.Columns.Add(new MmcListViewColumn("Read", 45));
			base.Columns.Add(new MmcListViewColumn("Write", 40));
			base.Columns.Add(new MmcListViewColumn("Special", 60));
			
			base.Mode = MmcListViewMode.Report;
			
			base.SelectionData.EnabledStandardVerbs = StandardVerbs.Refresh;

			base.ActionsPaneItems.Add(new Action("Refresh", "Refresh the permissions", 0, "Refresh"));
			Refresh();
			
		}
		/// <summary>
		/// When utils.checkString accepts the path, entry 2 of splitUNCString's result is used as
		/// the host. Otherwise the local machine is used. GroupMember also receives the full path
		/// so it can choose its own domain.
		/// </summary>
		private void setHost( string host ){
			if(utils.checkString(host)){
				string[] s = utils.splitUNCString(host);
				string unc = s[2];
				
	            rSID = new ResolveSID(utils.getDomainName().ToLower().Trim(),Environment.MachineName.ToLower().Trim(), unc);
	            gMemeber = new GroupMember(unc, ScopeNode.DisplayName);
			}else{
				 rSID = new ResolveSID(utils.getDomainName().ToLower().Trim(),Environment.MachineName.ToLower().Trim(), Environment.MachineName.ToLower().Trim());
	             gMemeber = new GroupMember("localhost", ScopeNode.DisplayName);
			}
           	
		}
		private void Refresh()
		{
			try{
				ResultNodes.Clear();
				
		    	// setHost must run before populateNode, because each GroupNode uses rSID.
		    	// Refreshing also replaces gMemeber, which drops its group cache.
		    	setHost(ScopeNode.DisplayName);
		    	 rACL.Read(ScopeNode.DisplayName);
				List<FileSystemAccessRule> oldAcl = ProcessAcl(rACL.acl);
				foreach(FileSystemAccessRule ace  in oldAcl){
					populateNode(ace, ScopeNode.DisplayName);
				}
			
			}catch(PermissionsException E){
				setError(E);
			}
		}
		/// <summary>
		/// Replaces the node's views with an ErrorView that shows the message, then reselects the
		/// node so that view is displayed.
		/// </summary>
		private void setError(PermissionsException e){
			ScopeNode.ViewDescriptions.Clear();
			MessageViewDescription msgv = new MessageViewDescription();
			msgv.DisplayName = "Exception type : "+e.msg;
			msgv.ViewType = typeof(ErrorView);
			ScopeNode.ViewDescriptions.Add(msgv);
			
			SelectScopeNode(ScopeNode);
		}
		
		private void populateNode(FileSystemAccessRule ace, string dir){
			ResultNode node = new GroupNode(ace,dir,rSID, null);
			
			node.ImageIndex = 4;
			ResultNodes.Add(node);
		}
		

		protected override void OnSelectionChanged(SyncStatus status)
		{
			
			if (SelectedNodes.Count == 0)
			{
				SelectionData.Clear();
				return;
			}
			
			// The second argument tells MMC whether more than one row is selected.
			SelectionData.Update(null,(SelectedNodes.Count > 1), null, null);
			
			SelectionData.ActionsPaneItems.Clear();
			SelectionData.ActionsPaneItems.Add(new Action("Show Selected", "Shows list of selected Users.", 1, "ShowSelected"));
			SelectionData.ActionsPaneItems.Add(new Action("Search Tree", "Shows list of selected Users.", 1, "SearchTree"));
			SelectionData.ActionsPaneItems.Add(new Action("Search Drive", "Shows list of selected Users.", 1, "SearchDrive"));
			SelectionData.ActionsPaneItems.Add(new Action("Custom Search", "Allows for a custom Search.", 1, "Custom"));
			SelectionData.ActionsPaneItems.Add(new Action("Members", "Shows the groups memebers", 1, "Member"));
			SelectionData.ActionsPaneItems.Add(new Action("Member Of", "Shows what the Group is a member of", 1, "MemberOf"));
		}
		
	protected override void OnSelectionAction(Action action, AsyncStatus status)
	{
		switch ((string)action.Tag)
		{
			case "ShowSelected":
				getSelected();
				break;
			case "SearchTree":
				searchDIR(false,false);
				break;
			case "SearchDrive":
				searchDIR(false,true);
				break;
			case "Custom":
				searchDIR(true,true);
				break;
			case "Member":
				GetMembers();
				break;
			case "MemberOf":
				GetMembersOf();
				break;
			default :
				break;
		}
	}
	private void GetMembersOf(){
		try{
			
			SelectedNodeCollection col = this.SelectedNodes;
			foreach(ResultNode node in col)
			{
				// Shows one dialog per selected row. An exception silently ends the loop.
				ArrayList results = gMemeber.checkGroupMembers(node.DisplayName);
				string message = "The Group : \n" + node.DisplayName + "\nIs a Members of : ";
				if(results.Count > 0){
					Members dialog = new Members(results, message);
					dialog.Show();
				}else{
					System.Windows.Forms.MessageBox.Show("This Group/User is not a member of any other group(s)");
				}
			}
			
		}catch{}
	}
	private void GetMembers(){
		try{
			
			SelectedNodeCollection col = this.SelectedNodes;
			foreach(ResultNode node in col)
			{
				ArrayList results = gMemeber.whoIsMember(node.DisplayName);
				string message = "Members of : \n" + node.DisplayName;
				if(results.Count > 0){
					Members dialog = new Members(results, message);
					dialog.Show();
				}else{
					System.Windows.Forms.MessageBox.Show("This Group/User does not have any members");
				}
				
			}
			
		}catch{}
	}
	
	public void getSelected(){
		try{
			
			SelectedNodeCollection col = this.SelectedNodes;
			foreach(ResultNode node in col){
				AttributesView at = new AttributesView(node.DisplayName,getGroup(ScopeNode.DisplayName,node.DisplayName,node));
				at.Show();
			}
			
		}catch{}
	}
	
	
	protected override void OnAction(Action action, AsyncStatus status)
	{
		switch ((string)action.Tag)
		{
			case "Refresh":
				Refresh();
				break;
			default :
				break;
		}
	}

		/// <summary>
		/// Rereads the unmerged ACL and rebuilds a GroupNode for each rule. Only the first rule
		/// whose column texts equal the selected row contributes rights.
		/// </summary>
		private ArrayList getGroup(string Dir, string Group, ResultNode resultNode){
			ArrayList group = new  ArrayList();
			
			try{
				rACL.Read(Dir);
			
				foreach (System.Security.AccessControl.FileSystemAccessRule entry in rACL.acl)
				{	
						
						
						ResultNode n = new GroupNode(entry, Dir,rSID , null);
						if(checkNodeForMatch(resultNode, n)){
						
							uint mask = (uint)entry.FileSystemRights; 
						
							// The "g" text of the mask is stripped of spaces and split on commas,
							// so a formatted "X, Y" becomes the entries "X" and "Y".
							string output = Enum.Format(typeof(Mask), mask, "g");
							output = output.Replace(" ", "");
							string[] disRights = output.Split(',');	
							group.AddRange(disRights);
						break;
						}	
				}	
			}catch(PermissionsException ){}
			return group;
		}
		
		/// <summary>
		/// True only when every column text of current equals the entry at the same index in
		/// toMatch. A node with no sub-items gives false.
		/// </summary>
		private bool checkNodeForMatch(ResultNode current, ResultNode toMatch){
			bool result = false;
			for(int i = 0 ; i < current.SubItemDisplayNames.Count; i++){
				if(current.SubItemDisplayNames[i] == toMatch.SubItemDisplayNames[i]){
					result = true;
				}else{
					result = false;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// node must have a parent. The loop climbs to the ancestor whose parent is "Console Root"
		/// or which has no parent, then returns its child named "Search". If there is no such
		/// child, it returns that ancestor.
		/// </summary>
		private ScopeNode getSearchNode(ScopeNode node){
			ScopeNode n = node.Parent;
			
			bool parentFound = false;
			while(!parentFound){
				if(n.Parent != null){
					if(n.Parent.DisplayName != "Console Root"){
						n = n.Parent;
					}else{
						parentFound = true;
					}
				}else{
					parentFound = true;
				}
			}
			foreach(ScopeNode c in  n.Children){
				if(c.DisplayName.Equals("Search")){
					return c;
				}
			}
			return n;
		}
		/// <summary>
		/// Returns the nearest ancestor, or the node itself, whose parent is named "Logical Drives"
		/// or "UNC", which is the drive or share root. Without one, the topmost node is returned.
		/// </summary>
		private ScopeNode getRootParents(ScopeNode node){
			ScopeNode n = node;
			if(node.Parent.DisplayName == "Logical Drives" || node.Parent.DisplayName == "UNC" ){
				return node;
			}else{
				bool parentFound = false;
				while(!parentFound){
					if(n.Parent != null){
						if(n.Parent.DisplayName != "Logical Drives" && n.Parent.DisplayName != "UNC" ){
							n = n.Parent;
						}else{
							parentFound = true;
						}
						
					}else{
						parentFound = true;
					}
				}
			}
			return n;
		}
		
		public void searchDIR(bool custom, bool drive ){
			try{
				SelectedNodeCollection col = this.SelectedNodes;
				string newDir;
				string parentDir;
				foreach(ResultNode node in col)
				{
					if(custom){
						// A cancelled or empty input fails both path checks and ends in the
						// message below.
						newDir =  Interaction.InputBox("Please Enter a Directory", "Directory Required", string.Empty, -1, -1);
						if(utils.checkDIRpath(newDir)|| utils.checkUNCPath(newDir)){
						string groupName = node.DisplayName;
						addSearchNode(newDir, groupName);
						}else{
						
						System.Windows.Forms.MessageBox.Show("Please enter a valid directory path\nIn either the format of a local drive or UNC path");
						}
					}else{
						parentDir = "";
						// "Search Drive" scopes the search to the drive or share root, while
						// "Search Tree" scopes it to the current directory. After adding the
						// search node, the view moves to the Search node.
						if(drive){
							 parentDir = getRootParents(ScopeNode).DisplayName;
						}else if(!drive){
							 parentDir = ScopeNode.DisplayName;
						}
						string groupName = node.DisplayName;
						addSearchNode(parentDir, groupName);
						SelectScopeNode(getSearchNode(ScopeNode));
					}
				}
			}catch{
				
			}
		}
		
		private void addSearchNode(string dir, string name){
			ScopeNode NewRoot = new ScopeNode();
			NewRoot.DisplayName = "Search";
			NewRoot.DisplayName = dir + " > " + name;
			// The tag holds the account name the search is for.
			NewRoot.Tag = name;
			NewRoot.SelectedImageIndex = 3;
			NewRoot.ImageIndex = 3;
			
			MmcListViewDescription SearchView = new MmcListViewDescription();
			SearchView.DisplayName = "Searching : " + dir + "For : " + name;
			SearchView.ViewType = typeof(SearchTree);
			SearchView.Options = MmcListViewOptions.ExcludeScopeNodes;
			NewRoot.ViewDescriptions.Add(SearchView);
			getSearchNode(ScopeNode).Children.Add(NewRoot);
		}
		
		/// <summary>
		/// Collapses rules with the same identity, access type and rights into one rule whose
		/// inheritance and propagation flags are the union of theirs. Example: one Allow Modify
		/// rule with ContainerInherit and another with ObjectInherit for the same identity become
		/// one rule with ContainerInherit|ObjectInherit.
		/// </summary>
		private List<FileSystemAccessRule> ProcessAcl(AuthorizationRuleCollection acl)
		{
			List<FileSystemAccessRule> outList = new List<FileSystemAccessRule>();
			List<FileSystemAccessRule> merged = new List<FileSystemAccessRule>();
			
			foreach(FileSystemAccessRule aclRule in acl)
			{
				// A rule already merged into an earlier row adds no row of its own.
				if(merged.Contains(aclRule))
					continue;
				bool foundMatch = false;
				PropagationFlags f = PropagationFlags.None;
				InheritanceFlags i = InheritanceFlags.None;
				// The inner loop also meets the rule itself, so the flags of every alike rule are
				// combined into one row.
				foreach(FileSystemAccessRule r in acl)
				{
					if(r.IdentityReference == aclRule.IdentityReference &&
					   r.AccessControlType == aclRule.AccessControlType &&
					   r.FileSystemRights == aclRule.FileSystemRights)
					{
						merged.Add(r);
						f |= r.PropagationFlags;
						i |= r.InheritanceFlags;
					}
				}
				try{
					// Rebuilding from the identity name can throw when the name does not
					// resolve; such a rule is then kept as it is.
					FileSystemAccessRule combined = new FileSystemAccessRule(aclRule.IdentityReference.ToString(),
					                                                         aclRule.FileSystemRights,i,f,
					                                                         aclRule.AccessControlType);
					outList.Add(combined);
					foundMatch = true;
				}catch{
					
				}
				if(!foundMatch)
					outList.Add(aclRule);
			}
			
			return outList;
		}
	}

}
