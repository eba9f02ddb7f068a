/*
 * Looks up group relations for listed accounts through System.DirectoryServices.AccountManagement,
 * against either the local machine or a domain. The constructor calls setDomainName, which sets
 * remote and domain from the viewed path. Every later query builds its PrincipalContext from those
 * two fields. checkGroupMembers caches each "member of" answer in groupMapping and serves repeat
 * names from that cache. whoIsMember lists a group's members without caching. Query failures are
 * swallowed and yield an empty or partial list.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Management;
using System.Collections;
using System.IO;

namespace Microsoft.ManagementConsole{
	
	public class GroupMember{
		private ManagementScope scope;
		public string comp;
		public string domain;
		private bool remote;
		public Hashtable groupMapping = new Hashtable();
		/// <summary>
		/// Names already queried. A name can appear twice, because both query methods add it.
		/// </summary>
		public ArrayList seen = new ArrayList();
		private ArrayList Groups = new  ArrayList();
		CommonUtils utils = new CommonUtils();
		DriveInfo[] allDrives = DriveInfo.GetDrives();
		
		
		public GroupMember(string c,string domain){
			comp = c;
			setDomainName(domain);
			
		}
		public ArrayList checkGroupMembers(string Group){
			Groups.Clear();	
			ArrayList inRoot = new ArrayList();
				
				
				// A name lands in seen only when a query method reached its end, so a name whose
				// lookups both failed is queried again next time.
				if(!seen.Contains(Group)){	
					// The results of queryUsersMemebers and queryGroupMemebers are combined, and the
					// combined list is what the cache keeps.
					inRoot.AddRange(queryUsersMemebers(Group));
					inRoot.AddRange(queryGroupMemebers(Group));
					groupMapping[Group] = inRoot;
				}else{
					inRoot = getGroups(Group);
				}
					
			return inRoot;
		}
		
		
		
		
		/// <summary>
		/// Returns the DriveType name of the drive whose root name equals drive exactly, or "" when
		/// none does. For example "C:\" can match, but "C:\Data" never does, because DriveInfo.Name
		/// holds only the root.
		/// </summary>
		private String isNetwork(string drive){
			string t ="";
			foreach(DriveInfo drv in allDrives){
				if(drive == drv.Name){
					t = drv.DriveType.ToString();
				}
			}
			return t;
		}
		
		
		/// <summary>
		/// For a UNC path such as \\srv\share, Split('\\') gives {"", "", "srv", "share"}, so
		/// temp[2] is the host. The local machine's own domain, when getRemoteDomain finds one,
		/// takes precedence over the host. For a local path, a user domain equal to the machine
		/// name selects the local account store. Otherwise a Fixed drive uses the machine name as
		/// the domain, and any other result, including "", uses the user domain.
		/// </summary>
		private void setDomainName(string inName){
			string machineDomain = Environment.UserDomainName.ToLower().Trim();
			string machineName = Environment.MachineName.ToLower().Trim();
			if(inName.IndexOf(@"\\") > -1){
				if(getRemoteDomain() == ""){
					string[] temp = (inName.Split('\\'));
					if(temp[2] != machineDomain){
						if(temp[2] == "localhost"){
							remote = false;
							domain = machineDomain;			
						}
						else{
							remote = true;	
							domain = temp[2];
						}
					}else{
						remote = true;
						domain = machineDomain;			
					}			       
				}else{
					remote = true;
					domain = getRemoteDomain(); 
				}
				                                                    
			}else{
				if(machineDomain == machineName){
					remote = false;
					domain = machineDomain;
				}else{
					if(isNetwork(inName) == "Network"){
            			remote = true;
            			domain = machineDomain;
            		}
					if(isNetwork(inName) == "Fixed"){
						remote = true;
						domain = machineName;
            		}else{
            			remote = true;
            			domain = machineDomain;
            		}
				}
			}
			                                    
			                                      	
			
		}
		
		/// <summary>
		/// Linear scan for an exact key. It returns the stored list itself, or a new empty list
		/// when the key is absent.
		/// </summary>
		public ArrayList getGroups(string group){
			ArrayList groupGroups = new ArrayList();
			foreach (DictionaryEntry de in groupMapping)
        	{
				
            	string key = (string)de.Key;
            	ArrayList groups = (ArrayList)de.Value;
				if(key == group){
					groupGroups = groups;
					break;
				}
        	}
			return groupGroups;
		}
		
		
		/// <summary>
		/// Expects "DOMAIN\name" and looks up the part after the first backslash as a user by SAM
		/// account name. Input without a backslash, a name that is not a user, or a context failure
		/// ends in the outer catch with an empty list and nothing cached.
		/// </summary>
		public ArrayList queryUsersMemebers(string inGroup){
			ArrayList groups = new ArrayList();
			try{
				
				string[] temp = inGroup.Split('\\');
				string groupName = temp[1];
				
				PrincipalContext ctx;
				if(!remote){
					ctx = new PrincipalContext(ContextType.Machine);
				}else{
					ctx = new PrincipalContext(ContextType.Domain,domain);	
				}
				
				UserPrincipal u = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, groupName);
				PrincipalSearchResult<Principal> grps = u.GetAuthorizationGroups();
				// An enumeration failure keeps the names gathered so far, and that partial list is
				// still cached below.
				try{
					foreach(Principal g in grps){
						
						groups.Add(g.Name);
					}
				}catch (Exception  ){}
				grps.Dispose();
				u.Dispose();
				ctx.Dispose();
				seen.Add(inGroup);
				groupMapping.Add(inGroup, groups);
				
				
			}catch{}
			return groups;
		}
		private ArrayList queryGroupMemebers(string inGroup){
			ArrayList retGroups = new ArrayList();
			try{
				
				string[] temp = inGroup.Split('\\');
				string queryGroup = temp[1];
				PrincipalContext ctx;
				if(!remote){
					ctx = new PrincipalContext(ContextType.Machine);
				}else{
					ctx = new PrincipalContext(ContextType.Domain,domain);	
				}
				
				GroupPrincipal Groups = GroupPrincipal.FindByIdentity(ctx, IdentityType.Name, queryGroup);
				PrincipalSearchResult<Principal> grps = Groups.GetGroups();
				
				try{
					foreach(Principal group in grps){
						
			            retGroups.Add(group.Name);
					}	
				}catch{
				}
				grps.Dispose();
				Groups.Dispose();
				ctx.Dispose();
				// Cached once the list is complete.
				seen.Add(inGroup);
				groupMapping.Add(inGroup, retGroups);
			}catch{}
			return retGroups;
		}
		
		
		private void setManagementScope(string comp){
			try{
				if(scope != null){
					if(!scope.IsConnected){
						ConnectionOptions o = new ConnectionOptions();
						o.Timeout = TimeSpan.FromSeconds(2);
						scope = new ManagementScope("\\\\" + comp + "\\root\\cimv2",o);
						scope.Connect();
					}
				}else{
					ConnectionOptions o = new ConnectionOptions();
						o.Timeout = TimeSpan.FromSeconds(2);
						scope = new ManagementScope("\\\\" + comp + "\\root\\cimv2",o);
						scope.Connect();
				}
			}catch(Exception ){
				
			}
		}
		
		public ArrayList whoIsMember(string inGroup){
			ArrayList retGroups = new ArrayList();
			try{
				
				string[] temp = inGroup.Split('\\');
				string queryGroup = temp[1];
				PrincipalContext ctx;
				if(!remote){
					ctx = new PrincipalContext(ContextType.Machine);
				}else{
					ctx = new PrincipalContext(ContextType.Domain,domain);	
				}
				
				GroupPrincipal Groups = GroupPrincipal.FindByIdentity(ctx, IdentityType.Name, queryGroup);
				PrincipalCollection grps = Groups.Members;
				
				try{
					foreach(Principal group in grps){
						
			            retGroups.Add(group.Name);
					}	
				}catch{
				}
				Groups.Dispose();
				ctx.Dispose();
			}catch{}
			return retGroups;
		}
		

		
		
		
		/// <summary>
		/// No scope is passed, so Win32_ComputerSystem is read from the machine running this code.
		/// </summary>
		private string getRemoteDomain(){
				SelectQuery query = new SelectQuery("Win32_ComputerSystem");
				string domain = string.Empty;
				ManagementObjectSearcher search = new  ManagementObjectSearcher(query);
				foreach (ManagementObject computerSystemInstance in search.Get())
				{
					// The domain property is read only when the machine is part of a domain;
					// otherwise "" is returned.
					if((bool)computerSystemInstance["partofdomain"]){
						domain = (string)computerSystemInstance["domain"];
						}
				}
				return domain;
		}
	}
}
