/*
 * Runs a modal dialog for picking roles from the tree control "Tree2". Opening the window makes
 * sure a loaded collection of all access roles is registered as a component. The tree's children
 * are loaded on demand from the sub-roles of the expanded node. On Add, the selected role keys are
 * joined with commas and passed to CloseModalView. A ResultException thrown inside a handler
 * becomes that handler's returned Result.
 */
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using System.Text;

namespace Welririx.Core.RoleBasedFilters
{
	public class AddFilterRoleApplet : Welririx.UI.Web.ChildVisualApplet
	{
        private const string ALL_ROLES = "AllRoles";

        /// <summary>
        /// Looks the collection up in CompList under the type's full name plus ":" plus ALL_ROLES.
        /// If nothing is found, it creates a collection for CurrentUser, loads it, and registers it
        /// with AddComponent, so later reads can reuse that component.
        /// </summary>
        private IAccessRoleCollection AllRoles
        {
            get
            {
                IAccessRoleCollection allRoles = (IAccessRoleCollection)CompList[typeof(AccessRoleCollection).FullName + ":" + ALL_ROLES];
                if (allRoles == null)
                {
                    allRoles = (IAccessRoleCollection)ServerApplication.NewComponent(typeof(AccessRoleCollection).FullName, CurrentUser);
                    allRoles.Load();
                    AddComponent(allRoles, ALL_ROLES);
                }
                return allRoles;
            }
        }

        public Result InitView()
        {
            // Reading AllRoles here forces the collection to be created and loaded before the
            // window opens. The local variable itself is not used afterwards.
            Welririx.Core.AccessControl.IAccessRoleCollection allRoles = AllRoles;

            return OpenModalWindow(PagePath + "/FiltersAddRole.aspx", 640, 516, "Add Role");
        }

        public Result OnAddClicked()
        {
            try
            {
                TreeSelectionState sTree = GetControlValue("Tree2") as TreeSelectionState;

                StringBuilder sb = new StringBuilder();

                bool first = true;
                // The "Root" pseudo-node is skipped. Every other id is parsed as an integer and
                // appended, with a comma before each one except the first. For example, a
                // selection of Root, "3" and "07" gives "3,7".
                foreach (string s in sTree.SelectedNodeIds)
                {
                    if (s != "Root")
                    {
                        int i = int.Parse(s);
                        if (first == false)
                        {
                            sb.Append(",");
                        }
                        sb.Append(i.ToString());
                        first = false;
                    }
                }

                // If only Root, or nothing at all, is selected, the value passed back is an empty
                // string.
                CloseModalView(sb.ToString());
                return Result.Success;
            }
            catch (Welririx.Core.ResultException e)
            {
                return e.Result;
            }

        }


        /// <summary>
        /// Closes the dialog without passing back any selection.
        /// </summary>
        public Result OnCancelClicked()
        {
            return CloseModalView();
        }
        public Result OnRoleTreeClick()
        {
            return Result.Success;
        }

        public Result OnRoleTreeNeedsChildren()
        {
            try
            {
                Result result;

                TreeSelectionState tree = GetControlValue("Tree2") as TreeSelectionState;
                string nodeId = tree.ActionNodeId;
                int parentNodeId;
                // The Root node maps to parent id 999, which becomes RoleParent when the top-level
                // sub-roles are loaded.
                if (nodeId == "Root")
                {
                    parentNodeId = 999;
                }
                else
                {
                    parentNodeId = int.Parse(nodeId);
                }


                ISubRoleCollection nodes = (Welririx.Core.AccessControl.ISubRoleCollection)base.NewComponent(typeof(SubRoleCollection).FullName, CurrentUser);
                nodes.RoleParent = parentNodeId;
                result = nodes.Load();
                // Any result other than success is thrown and comes back through the catch below
                // as the handler's result.
                if (!result.IsSuccess)
                {
                    throw new ResultException(result);
                }

                int noOfNodes = nodes.Count;

                // No data, or an empty collection, sends CmdNoMoreTreeNodes for the expanded node
                // instead of adding children.
                if (result.Code == Result.NoDataFound.Code || nodes.Count < 1)
                {
                    Page.AddCommand(new CmdNoMoreTreeNodes("Tree2", nodeId));
                }
                else
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        ISubRole subRole = (Welririx.Core.AccessControl.ISubRole)nodes[i];
                        IAccessRole role = subRole.Role;

                        string roleName = role.RoleName;
                        int roleKey = role.RoleKey;
                        string desc = role.RoleDescription;

                        // The node id is the role key and the text is the role name, so the ids
                        // later parsed in OnAddClicked are role keys.
                        TreeNodeWeb child = new TreeNodeWeb(roleKey.ToString(), roleName);
                        child.IsSortedByText = true;
                        // Children of the 999 parent are attached under "Root". All other children
                        // are attached under the node that was expanded.
                        if (parentNodeId != 999)
                        {
                            Page.AddCommand(new CmdAddTreeNode("Tree2", nodeId, child));
                        }
                        else
                        {
                            Page.AddCommand(new CmdAddTreeNode("Tree2", "Root", child));
                        }
                    }
                }


                return Result.Success;
            }
            catch (Welririx.Core.ResultException e)
            {
                return e.Result;
            }
        }

	}
}
