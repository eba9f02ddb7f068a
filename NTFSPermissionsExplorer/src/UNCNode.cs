/*
 * Scope node that lets the user add remote shares. When its action tagged "newUNC" runs, OnAction
 * prompts for a path and checks it with CommonUtils. addChild then attaches an expandable node for
 * the trimmed path, with the same two views that local drives get.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.VisualBasic;

namespace Microsoft.ManagementConsole
{
    class UNCNode : ScopeNode
    {
        CommonUtils utils = new CommonUtils();   
        public UNCNode()
        {
        }

        protected override void OnAction(Action action, AsyncStatus status)
        {
            string unc = "";

            switch ((string)action.Tag)
            {
                case "newUNC":
                    // InputBox returns an empty string when cancelled, so a cancel reaches the
                    // same error message as an invalid path.
                    unc = Interaction.InputBox("Please Enter the UNC Path", "UNC", string.Empty, -1, -1);
                    if (unc != "" && utils.checkUNCPath(unc))
                    {
                        // The check runs on the untrimmed input, but the node is named with the
                        // trimmed path.
                        addChild(unc.Trim());                        
                    }
                    else
                    {
                        MessageBox.Show("Please enter the path of a Remote Resourse\nIn the format of \\\\server\\resource");
                    }
                break;
            }
            return;
        }  

        private void addChild(string uncPath)
        {
            ScopeNode childNodeDir = new ExpandNode();
            childNodeDir.DisplayName = uncPath;

            this.Children.Add(childNodeDir);

            MmcListViewDescription resultDescDir1 = new MmcListViewDescription();
            resultDescDir1.DisplayName = "Permissions List";
            resultDescDir1.ViewType = typeof(ResultsList);
            resultDescDir1.Options = MmcListViewOptions.ExcludeScopeNodes;

            childNodeDir.ViewDescriptions.Add(resultDescDir1);

            MmcListViewDescription resultDescDir2 = new MmcListViewDescription();
            resultDescDir2.DisplayName = "Traverse List";
            resultDescDir2.ViewType = typeof(TraverseList);
            resultDescDir2.Options = MmcListViewOptions.ExcludeScopeNodes;

            childNodeDir.ViewDescriptions.Add(resultDescDir2);

        }
    }
}
