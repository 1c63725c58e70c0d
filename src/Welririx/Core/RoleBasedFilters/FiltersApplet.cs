/*
 * Lists role-based table filters either for one table or for one role, and lets the user delete,
 * add or edit them. ShowAppletViewFromTable and ShowAppletViewFromRole set one key, reset the
 * other to -1, load the matching collection through Refresh and swap the FiltersView control into
 * a named view. New and edit open FiltersEditPopupApplet as a child, and its close callback
 * reloads the list. Deletion works from the keys that FiltersGrid marks as deleted.
 */
using System.ComponentModel;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.RoleBasedFilters
{
	public class FiltersApplet : ContainedVisualApplet
	{
		private readonly string MONIKER_EDIT_FILTERS_APPLET = "Welririx.Core.RoleBasedFilters.FiltersEditPopupApplet";
		private readonly string SETTING_ID_TABLE_KEY = "TableID";
		private readonly string SETTING_ID_ROLE_KEY = "RoleID";
		/// <summary>
		/// The CompList ID of the loaded filter collection, not a state key.
		/// </summary>
		private readonly string SETTING_ID_FILTERS = "Filters";
		private readonly string URL_FILTER_VIEW_USER_CONTROL = "/FiltersView.ascx";

		/// <summary>
		/// -1 means unset; the Show methods set one key and reset the other to -1.
		/// </summary>
		private int _tableKey = -1;
		private int _roleKey = -1;

		#region Applet State
		
		/// <summary>
		/// Both keys are kept across requests.
		/// </summary>
		protected override void SaveStateSettings()
		{
			SaveStateValue(SETTING_ID_TABLE_KEY, _tableKey);
			SaveStateValue(SETTING_ID_ROLE_KEY, _roleKey);
			base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			// Keys are restored before the base retrieval, and the int casts expect
			// SaveStateSettings to have stored them.
			_tableKey = (int)GetStateValue(SETTING_ID_TABLE_KEY);
			_roleKey = (int)GetStateValue(SETTING_ID_ROLE_KEY);
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue(SETTING_ID_TABLE_KEY);
			ClearStateValue(SETTING_ID_ROLE_KEY);
			base.CleanUpStateSettings();
		}

		#endregion

		#region Animation

		public Result ShowAppletViewFromTable(int tableKey)
		{
			try
			{
				_tableKey = tableKey;
				_roleKey = -1;
				
				Refresh();

				// A failed swap result is thrown and caught so that it becomes the return value.
				Result result = SwapView("MetaDataView", this.PagePath + URL_FILTER_VIEW_USER_CONTROL);

				if (!result.IsSuccess)
				{
					throw new ResultException(result);
				}

				return Result.Success;
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}
		}

		public Result ShowAppletViewFromRole(int roleKey)
		{
			try
			{
				_roleKey = roleKey;
				_tableKey = -1;

				Refresh();

				Result result = SwapView("AccessRoleView", this.PagePath + URL_FILTER_VIEW_USER_CONTROL);

				if (!result.IsSuccess)
				{
					throw new ResultException(result);
				}

				return Result.Success;
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}
		}

		#endregion

		#region Events

		public Result OnDeleteFilter()
		{
			try
			{
				Result result;
				GridState gridState = (GridState)GetControlValueContaining("FiltersGrid");
				IRoleBasedTableFilterCollection filters = (IRoleBasedTableFilterCollection)CompList.GetByID(SETTING_ID_FILTERS);

				if (gridState.DeletedKeys.Count < 1)
				{
					return Result.Success;
				}

				result = filters.BeginTransaction();
				if (!result.IsSuccess)
				{
					throw new ResultException(result);
				}

				// All filters and their role links are deleted in one transaction, each filter's
				// role associations before the filter itself. Any exception rolls back and is
				// rethrown: a ResultException becomes the returned result, and other exceptions
				// leave the method.
				try
				{
					foreach (int filterID in gridState.DeletedKeys)
					{
						Core.Business.IComponent component = null;

						result = filters.FindByKey(filterID, out component);
	
						IRoleBasedTableFilter filter = (IRoleBasedTableFilter)component;

						foreach (IRoleBasedTableFilterRole rule in filter.RoleFilterAssociations)
						{
							result = rule.Delete();
							if (!result.IsSuccess)
							{
								throw new ResultException(result);
							}
						}

						result = filter.Delete();
						if (!result.IsSuccess)
						{
							throw new ResultException(result);
						}
					}

					result = filters.CommitTransaction();
					if (!result.IsSuccess)
					{
						throw new ResultException(result);
					}
				}
				catch
				{
					filters.RollBackTransaction();
					throw;
				}

				// After the commit the list is reloaded, so the grid reflects the committed
				// deletions.
				return Refresh();
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}
		}
		
		public Result OnEditFilter(object filterKey)
		{
			IRoleBasedTableFilter filter = RoleBasedTableFilterService.GetFilterByKey((int)filterKey);
			return OpenFilterEditor(filter);
		}

		public Result OnNewFilter()
		{
			IRoleBasedTableFilter filter = RoleBasedTableFilterService.CreateFilter();
			// In role view _tableKey is -1, so the new filter gets that table key.
			filter.Table.Key = _tableKey;
			return OpenFilterEditor(filter);
		}

		private Result OpenFilterEditor(IRoleBasedTableFilter filter)
		{
			// The filter is passed to FiltersEditPopupApplet, and OnEditPopupClosed is registered
			// to run when that popup closes.
			return CallChildApplet(MONIKER_EDIT_FILTERS_APPLET, 
									new UI.Web.Events.EventDelegate(OnEditPopupClosed), 
									filter);
		}

		#endregion

		#region EventHandlers

		public Result OnEditPopupClosed(object[] parameters)
		{
			try
			{
				Result result;

				result = Refresh();
				if (!result.IsSuccess)
				{
					throw new ResultException(result);
				}

				return Result.Success;
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}
		}

		#endregion

		private Result Refresh()
		{
			IRoleBasedTableFilterCollection filterCollection = null;

			// The role key is checked last, so it wins if both keys are set, and both at -1 gives
			// an error result. For example, _tableKey 5 with _roleKey -1 loads the filters of
			// table 5.
			if (_tableKey != -1)
			{
				filterCollection = RoleBasedTableFilterService.GetFiltersByTableKey(_tableKey);
			}
			
			if (_roleKey != -1)
			{
				filterCollection = RoleBasedTableFilterService.GetFiltersByRoleKey(_roleKey);
			}

			if (filterCollection == null)
			{
				return new Result(-1, ResultSeverity.Error, "The filters applet was called with no table ID or role ID.");
			}

			// Registration lets OnDeleteFilter find this collection under SETTING_ID_FILTERS.
			AddComponent(filterCollection, SETTING_ID_FILTERS);

			GridState gridState = (GridState)GetControlValueContaining("FiltersGrid");
			if (gridState != null)
			{
				return gridState.Refresh(true);
			}
			else
			{
				return Result.Success;
			}
		}

		public FiltersApplet()
		{

		}
	}
}
