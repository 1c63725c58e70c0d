/*
 * Edits one role-based table filter in a modal popup. InitView registers the filter under
 * CURRENT_FILTER, and every handler reads it back through CurrentFilter. Saving updates a loaded
 * filter or adds a new one, then closes and returns it. The RolesGrid lists the filter's role
 * associations, which are added from a child applet's comma-separated key list and deleted one by
 * one.
 */
using System;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.RoleBasedFilters
{
	public class FiltersEditPopupApplet : ChildVisualApplet
	{
		private const string CURRENT_FILTER = "CurrentFilter";
		private const string MONIKER_FILTERS_ADD_ROLE_APPLET = "Welririx.Core.RoleBasedFilters.AddFilterRoleApplet";

		private IRoleBasedTableFilter CurrentFilter
		{
			get { return (IRoleBasedTableFilter)CompList.GetByID(CURRENT_FILTER); }
		}

		public Result InitView(IRoleBasedTableFilter filter)
		{
			AddComponent(filter, CURRENT_FILTER);

			return OpenModalWindow(PagePath + "/FilterEditPopup.aspx", 640, 516, "Edit Filter");
		}

		public Result OnSaveClicked()
		{
			Result result = Result.Success;

			try
			{
				IRoleBasedTableFilter currentFilter = CurrentFilter;
				currentFilter.ProcessCollectionsRecursively = false;

				// IsLoaded picks the call: update for a loaded filter and add otherwise. The popup
				// closes with the filter only on success; otherwise the failing result is returned
				// without closing.
				if (currentFilter.IsLoaded)
				{
					result = currentFilter.UpdateFilter();
				}
				else
				{
					result = currentFilter.AddFilter();
				}

				if (result.IsSuccess)
				{
					CloseModalView(CurrentFilter);
				}
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}

			return result;
		}

		public Result OnCancelClicked()
		{
			CloseModalView();

			return Result.Success;
		}

		public Result OnRoleAddClicked()
		{
			return this.CallChildApplet(
				MONIKER_FILTERS_ADD_ROLE_APPLET, 
				new EventDelegate(OnAddRolePopupClosed));
		}

		/// <summary>
		/// Each role link is deleted in its own named transaction, so earlier deletions stay even
		/// if a later one fails. Failures are gathered in RetVal and returned.
		/// </summary>
		public Result OnRoleDeleteClicked()
		{
			Result RetVal = Result.Success;
			GridState grid = (GridState)GetControlValueContaining("RolesGrid");
			// Grid keys are role keys, mapped to associations by matching AccessRole.RoleKey.
			foreach (int roleID in grid.DeletedKeys)
			{
				Result r = Result.Success;
				IRoleBasedTableFilterRole rule = GetFilterRoleAssociationFromRoleID(roleID);
				rule.BeginTransaction("DeleteFilterRole");
				try
				{
					r = rule.Delete();
					if (r.IsSuccess)
					{
						rule.CommitTransaction("DeleteFilterRole");
					}
					else
					{
						r += rule.RollBackTransaction("DeleteFilterRole");
					}
				}
				catch (Exception e)
				{
					r += rule.RollBackTransaction("DeleteFilterRole");
					r += new Result(0L, ResultSeverity.Error, e.Message);
				}

				if (r.HasFailed)
				{
					RetVal += r;
				}

				// Reloading after each key keeps the collection in step with the deletions before
				// the next lookup.
				CurrentFilter.RoleFilterAssociations.Load();
			}

			return RetVal;
		}

		public Result OnAddRolePopupClosed(object[] parameters)
		{
			// A missing, null, literal "null" or non-string first parameter is treated as a no-op.
			if (parameters.Length < 1) return Result.Success;
			if (parameters[0] == null) return Result.Success;
			if (parameters[0].ToString() == "null") return Result.Success;

			// convert to comma-seperated string of ints to int[]
			if (!(parameters[0] is string)) return Result.Success;
			string strChildRoleKeys = (string)parameters[0];
			// For example, "3,7" yields [3, 7], while an empty or non-numeric entry, as in "3,,7",
			// makes int.Parse throw.
			string[] arr = strChildRoleKeys.Split(new char[] { ',' });
			int[] newRoleIDs = new int[arr.Length];
			for (int i = 0; i < arr.Length; i++)
			{
				newRoleIDs[i] = int.Parse(arr[i]);
			}

			foreach (int id in newRoleIDs)
			{
				IAccessRole role = GetAccessRoleByID(id);
				// Roles that are already linked are skipped, so "3,3" adds one association; new
				// ones are only added to the collection here.
				if (GetFilterRoleAssociationFromRoleID(id) == null)
				{
					IRoleBasedTableFilterRole newRule = (IRoleBasedTableFilterRole)ServerApplication.NewComponent
						("Welririx.Core.RoleBasedFilters.RoleBasedTableFilterRole", CurrentFilter.UserInfo);
					newRule.AccessRole = role;
					newRule.RoleBasedTableFilter = CurrentFilter;
					CurrentFilter.RoleFilterAssociations.Add(newRule);
				}
			}
			this.Refresh();

			return Result.Success;
		}

		/// <summary>
		/// Linear search by role key that returns null when the filter has no association for that
		/// role.
		/// </summary>
		private IRoleBasedTableFilterRole GetFilterRoleAssociationFromRoleID(int roleID)
		{
			foreach (IRoleBasedTableFilterRole rule in CurrentFilter.RoleFilterAssociations)
			{
				if (rule.AccessRole.RoleKey == roleID)
				{
					return rule;
				}
			}
			return null;
		}

		private void Refresh()
		{
			GridState roleGrid = (GridState)GetControlValueContaining("RolesGrid");
			if (roleGrid != null)
			{
				roleGrid.Refresh(true);
			}
		}

		private IAccessRole GetAccessRoleByID(int id)
		{
			// Built under the filter's UserInfo and loaded by key.
			IAccessRole role = (IAccessRole)ServerApplication.NewComponent
				("Welririx.Core.AccessControl.AccessRole", CurrentFilter.UserInfo);
			role.RoleKey = id;
			role.LoadByKey();
			return role;
		}

	}
}
