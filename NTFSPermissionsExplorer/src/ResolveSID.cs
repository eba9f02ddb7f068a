/*
 * Turns SID strings from an ACL into account names for display. Local translation through
 * NTAccount is tried first. For a remote host (typeUsed 3) where that fails, the code connects to
 * the host over WMI and maps the share path to the host's local directory. It then reads that
 * directory's security descriptor and takes the name from the ACE whose trustee carries the SID.
 * After one failed connection, later lookups skip WMI and return the SID unchanged.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Management;

namespace Microsoft.ManagementConsole{

public class ResolveSID{

	public int typeUsed;
	public string unc;
	public string comp;
	public string domain;
	bool errorfound;
	private ManagementScope scope;
	CommonUtils utils = new CommonUtils();
	
	
	public ResolveSID(string d,string c, string u){
		comp = c;
		domain = d;
		unc = u;
		setType();
	}
	
	public string checkHash(string sid, string dir){
		return getName(sid,dir);
	}
	
	
	/// <summary>
	/// Example: domain "corp", comp "pc1" gives 2. Domain "pc1", comp "pc1", unc "srv" gives 3. All
	/// three equal gives 1.
	/// </summary>
	private void setType(){
		if(domain != comp){
			typeUsed = 2;
		}else if(unc != comp){
			typeUsed = 3;
		}else if(domain == comp){
			typeUsed = 1;
		}
	}
	
	
	public string getName(string inSid, string dir){
		bool error = false;
		// For types 1 and 2 a SID that cannot be translated is returned as it is.
		if(typeUsed == 1 || typeUsed == 2){
			try{
				SecurityIdentifier sid = new SecurityIdentifier(inSid);
				NTAccount ntAccount = (NTAccount)sid.Translate(typeof(NTAccount));
				return ntAccount.Value;
			}catch{
				return inSid;
			}
		}
		try{
			SecurityIdentifier sid = new SecurityIdentifier(inSid);
			NTAccount ntAccount = (NTAccount)sid.Translate(typeof(NTAccount));
			if(ntAccount== null){
				error = true;
			}else{
				return ntAccount.Value;
			}
		}catch{
			error = true;
		}
		if(error){
			setManagementScope(unc);
			// Without a connection to the host the raw SID is shown.
			if(errorfound){
				return inSid;
			}
			// parts[3] is taken as the share name, and appendDir rejoins the entries from index 4
			// onward. For example, trailing parts "a" and "b" add "\a\b" to the share's local
			// path, and TrimEnd then drops any final backslash.
			string[] parts = utils.splitUNCString(dir);
			string share = parts[3];
			dir = getShareLogicalDir(share);
			dir += appendDir(parts);
			dir= dir.TrimEnd('\\');
			string user = queryTrustee(dir, inSid);
			if(user == ""){
				user = inSid;
			}
			return user;
		}else{
			
			return inSid;
		}
		
	}
	
	public string queryTrustee(string dir, string sid){
		// Backslashes and quotes are escaped because the path sits inside a single-quoted WMI object
		// path key.
		string safeDir = dir.Replace("\\", "\\\\").Replace("'", "\\'");
		ManagementPath p = new ManagementPath("Win32_LogicalFileSecuritySetting.Path='" + safeDir + "'");
		ObjectGetOptions opt = new ObjectGetOptions(null,System.TimeSpan.Zero,true);
		using (ManagementObject ML = new ManagementObject(scope, p, opt)) {
			try{
				ManagementBaseObject outParams =ML.InvokeMethod("GetSecurityDescriptor",null,null);
				
				if((uint)(outParams.Properties["ReturnValue"].Value) == 0)
				{	
					ManagementBaseObject Descriptor = (ManagementBaseObject)(outParams.Properties["Descriptor"].Value);
					ManagementBaseObject[] dacl = (ManagementBaseObject[])(Descriptor.Properties["Dacl"].Value);
					
					return getName(dacl, sid);
				}
			}catch(ManagementException ){
				
			}
			return "";
		}
	}
	

	/// <summary>
	/// The first ACE whose trustee SIDString equals sid gives "Domain\Name", or just Name when the
	/// domain is null or empty. With no match the SID itself comes back, so only a failed
	/// descriptor read makes queryTrustee return "".
	/// </summary>
	public string getName(ManagementBaseObject[] dacl, string sid){
		foreach (ManagementBaseObject ACE in dacl){
			ManagementBaseObject trustee = (ManagementBaseObject)ACE["Trustee"];
			if(trustee.Properties["SIDString"].Value.ToString() == sid){
				string domain = (string)trustee.Properties["Domain"].Value;
				string name = (string)trustee.Properties["Name"].Value;
				string outVal = "";
				if(domain== null || domain == ""){
					outVal = name;
				} else{
					outVal = domain+"\\"+name;
				}
					
				
				return outVal;
			}
		}
		return sid;
	}
	
	
	/// <summary>
	/// Reconnects only while no earlier attempt failed. The first failure sets errorfound
	/// permanently, so the message box appears once.
	/// </summary>
	private void setManagementScope(string comp){
		try{
			if(!errorfound){
				if(scope == null || !scope.IsConnected){
					
					ConnectionOptions o = new ConnectionOptions();
					o.Timeout = System.TimeSpan.FromSeconds(2);
					scope = new ManagementScope("\\\\" + comp + "\\root\\cimv2",o);
					scope.Connect();
				}
			}
		}catch(Exception ){
			errorfound = true;
			MessageBox.Show("Unable to connect to : " + comp+ " Please make sure you entered the UNC path correctly\nand that you have permissions to connect to this computer");	
		}
	}
	
	/// <summary>
	/// Returns the Path of the first Win32_Share row with this name, or "" when the host has no
	/// such share.
	/// </summary>
	private string getShareLogicalDir( string share){
		string safeShare = share.Replace("\\", "\\\\").Replace("'", "\\'");
		ObjectQuery q = new ObjectQuery("SELECT * FROM Win32_Share where Name='"+safeShare+"'");		
		using (ManagementObjectSearcher ms = new ManagementObjectSearcher(scope,q))
		using (ManagementObjectCollection moc = ms.Get()) {

		  foreach (ManagementObject drive in moc) {
			return (string)drive["Path"];
		   }
		  return "";
		}
	}
	public string appendDir(string[] parts){
		string append = "";
		if(parts.Length > 4){
			for(int i = 4; i <parts.Length; i++ ){
				append = append + "\\"+ parts[i];
			}
		}
		return append;
	}
	}
}
