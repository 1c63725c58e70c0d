/*
 * A modal popup applet that lists system licenses (code and description) in the gLicenses grid,
 * lets the user add or edit a license row, and returns the chosen license codes joined by '|'.
 * InitView(key) can pass in an earlier selection string, and m_LicensesString carries it across
 * requests through the paired save, retrieve and clean-up state methods. InitialLoad fills the
 * grid first and then preselects the rows named in that string. Add and change rules each write
 * one license inside a named transaction and then reload the grid.
 */
using System;
using System.Web;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.MetaData;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Providers;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.Item;

namespace Welririx.Metadata
{
	/// <summary>
	/// Summary description for MultiLicensePopupApplet.
	/// </summary>
	public class MultiLicensePopupApplet : ChildVisualApplet
	{
		#region State Values
		/// <summary>
		/// '|'-separated license codes, for example "A|B". Set from the InitView key or by
		/// Rule_SelectLicenses, and persisted under the key "m_LicensesString".
		/// </summary>
		private string m_LicensesString;
		#endregion
		#region Construction
		/// <summary>
		/// Constructs the license popup applet.
		/// </summary>
		public MultiLicensePopupApplet() : base()
		{
		}
		#endregion
		#region Control Initialization Methods
		protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/MultiLicensePopup.aspx";
			}
		}

		public override Welririx.Core.Result InitView()
		{
			Result result = Result.Success;
			if(result.IsSuccess)
			{
				// Both InitView overloads open the same 486 by 486 modal window on PageUrl.
				result = this.OpenModalWindow(this.PageUrl, 486, 486, "System License Popup");
			}
			return result;
		}

		public override Welririx.Core.Result InitView(object key)
		{
			Result result = Result.Success;

			// A key that is not a string, including null, leaves the stored selection unchanged,
			// but the window still opens.
			if(key is String)
				m_LicensesString = (string) key;

			result = this.OpenModalWindow(this.PageUrl, 486, 486, "System License Popup");

			return result;
		}

		#endregion
		#region Private State Variables
		#endregion
		#region State Settings
		protected override Result SetDefaultValues()
		{
			return base.SetDefaultValues();
		}

		/// <summary>
		/// Save values retrieved from the state cache for processing.
		/// </summary>
		/// <returns>Returns success or otherwise failure result.</returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = Result.Success;
			result = base.RetrieveStateSettings();
			// Reads back the value SaveStateSettings stored. The key string must match the one
			// used in SaveStateSettings and CleanUpStateSettings.
			m_LicensesString = (string) this.GetStateValue("m_LicensesString");
			return result;
		}

		/// <summary>
		/// Save values for serialization into the session state.
		/// </summary>
		/// <param name="final">True if state is to be serialized completely, false if temporarily.</param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			this.SaveStateValue("m_LicensesString", m_LicensesString);
		}

		/// <summary>
		/// Remove state variables from cache.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue("m_LicensesString");
		}
		#endregion
		#region Initialization Methods
		/// <summary>
		/// Carry out initial server processing after state values are retrieved.
		/// </summary>
		/// <returns>Return a success or failure result based on the proecssing.</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();
			// The grid load result is added to the base result, and rows are selected only if both
			// succeed. Loading must come first because rows are selected by key.
			result += LoadLicensesIntoGrid();

			if(result.IsSuccess)
			{
				result = this.SelectLicensesOnGrid(m_LicensesString);
			}

			return result;
		}

		#endregion


		#region methods
		public Result Rule_CancelSearch()
		{
			// Closes with -1 and no license string, so the caller gets no selection back.
			this.CloseModalView(-1);
			return Result.Success;
		}

		public Result Rule_ClearSelections()
		{
			Result result = Result.Success;
			GridState gsGrid = null;
			gsGrid = (GridState) this.GetControlValue("gLicenses");
			if(gsGrid!=null)
			{
				gsGrid.ClearSelections();
			}
			return result;
		}
		public Result Rule_MultiLicenseRowChange()
		{
			Result result = Result.Success;
			GridState gsGrid = null;
			gsGrid = (GridState) this.GetControlValue("gLicenses");
			if(gsGrid!=null)
			{
				//Variable Declaration
				ISystemLicense systemLicense = (ISystemLicense)this.NewComponent("Welririx.MetaData.SystemLicense");
			
				//Variable initialization
				GridState.GridRow gsRow = gsGrid.UpdatedRows[0];

				// Only the first updated row is written, and its cells are read by the ids
				// "gcLicense" and "gcDescription".
				systemLicense.Code = (string)gsRow.Cells["gcLicense"].Value;
				systemLicense.Description = (string)gsRow.Cells["gcDescription"].Value;

				result = systemLicense.BeginTransaction("UpdateSystemLicense");
				if(result.IsSuccess)
				{
					result = systemLicense.Update();

					if(result.IsSuccess)
					{
						result = systemLicense.CommitTransaction("UpdateSystemLicense");
					}
					else
					{
						// When Update fails, the rollback result is appended to the failure, so
						// both are reported.
						result += systemLicense.RollBackTransaction("UpdateSystemLicense");
					}
				}
				// The grid is reloaded and refreshed whether or not the write succeeded, and the
				// load result is not kept.
				LoadLicensesIntoGrid();
				
				gsGrid.Refresh(true);
			}
			
			return result;
		}

		public Result Rule_MultiLicenseRowAdd()
		{
			Result result = Result.Success;
			GridState gsGrid = null;
			gsGrid = (GridState) this.GetControlValue("gLicenses");
			if(gsGrid!=null)
			{
				//Variable Declaration
				ISystemLicense systemLicense = (ISystemLicense)this.NewComponent("Welririx.MetaData.SystemLicense");
			
				//Variable initialization
				GridState.GridRow gsRow = gsGrid.AddedRows[0];

				// Only the first added row is used, and its cells are read by the qualified ids
				// "SystemLicense.Code" and "SystemLicense.Description".
				systemLicense.Code = (string)gsRow.Cells["SystemLicense.Code"].Value;
				systemLicense.Description = (string)gsRow.Cells["SystemLicense.Description"].Value;

				result = systemLicense.BeginTransaction("AddSystemLicense");
				if(result.IsSuccess)
				{
					result = systemLicense.Add();

					if(result.IsSuccess)
					{
						result = systemLicense.CommitTransaction("AddSystemLicense");
					}
					else
					{
						result += systemLicense.RollBackTransaction("AddSystemLicense");
					}
				}
				LoadLicensesIntoGrid();
				
				gsGrid.Refresh(true);
			}
			
			return result;
		}

		public Result Rule_SelectLicenses()
		{
			Result result = Result.Success;

			GridState gsGrid = null;
			string licenses = "";
			gsGrid = (GridState) this.GetControlValue("gLicenses");
			if(gsGrid!=null)
			{
				System.Collections.Hashtable htSelected = gsGrid.GetSelectedList();
				System.Collections.IDictionaryEnumerator enumer = htSelected.GetEnumerator();
				while(enumer.MoveNext())
				{
					if(licenses.Length>0)
					{
						licenses += '|';
					}
					// Hashtable keys are the selected license codes. Hashtable order is not
					// defined, so selecting A and B may give "A|B" or "B|A".
					licenses += (string)enumer.Key;
				}
				m_LicensesString = licenses;
				// The joined string is stored both as the applet's selection and as its
				// PrimaryKey.
				this.PrimaryKey = licenses;
			}
			// Closes even when no grid state exists, in which case it returns an empty string.
			result = this.CloseModalView(true, licenses);
			return result;
		}

		private Result SelectLicensesOnGrid(string strLicenses)
		{
			Result result = Result.Success;
			GridState gsGrid = null;
			gsGrid = (GridState) this.GetControlValue("gLicenses");
			if(gsGrid==null)
			{
				// Falls back to the grid control's own State when no posted state is available.
				Grid gGrid = (Grid)this.FindControl("gLicenses");
				gsGrid = gGrid.State;
			}

			if(gsGrid!=null && strLicenses!=null)
			{
				//split the license string into an array
				string[] arLicenses = strLicenses.Split('|');
				//iterate through and select each license
				foreach(string license in arLicenses)
				{
					// Splitting "A|B" gives "A" and "B", and each of those rows is selected. An
					// empty string gives a single empty key.
					gsGrid.SelectRowByKey(license, true);
				}
			}
			return result;
		}



		private Result LoadLicensesIntoGrid()
		{
			Result result = Result.Success;

			Grid gGrid = (Grid)this.FindControl("gLicenses");
			GridState gsGrid = null;
			// Prefers the Grid control; the posted GridState is used only when the control is not
			// found.
			if(gGrid==null)
			{
				gsGrid = (GridState) this.GetControlValue("gLicenses");
			}

			if(gGrid != null || gsGrid != null)
			{
				// Selects license code and description, ordered by code ascending.
				DBOperativeCollection doc = new DBOperativeCollection();
				DBOperativeCollection orderby = new DBOperativeCollection();

				doc.Add(new IDOperativeByCommonID("MetaData", "SystemLicense.Code"));
				doc.Add(new IDOperativeByCommonID("MetaData", "SystemLicense.Description"));

				orderby.Add(new IDOperativeByCommonID("MetaData", "SystemLicense.Code", OrderByDirection.Ascending));
			
				//build Select SQL
				SqlBuilder Builder = new SqlBuilder(Context.CurrentUser.GetProvider());
				DataSetPager Pager = null;

				if(Builder != null)
				{
					Builder.InitializeQuery();
				}
				if(Builder != null && result.IsSuccess && doc != null)
				{
					Builder.SetAllSelectColumns(doc);
				}
				if(orderby != null && result.IsSuccess)
				{
					foreach(IDOperativeByCommonID orderbyitem in orderby)
					{
						// Each order-by uses its item's first product family entry. A later call's
						// result replaces an earlier one.
						result = Builder.AddOrderBy(orderbyitem.ProductFamilyAndTableArray[0].sProductFamily, orderbyitem.QualifiedCommonID);
					}
				}
				//execute SQL
				if(result.IsSuccess)
				{
					result = Builder.ExecuteSql(out Pager);
				}
				//Process
				if(result.IsSuccess)
				{
					DataTablePager tableToAdd = null;
					if(Pager != null && Pager.Tables.Count > 0)
					{
						// If the query returns no table, tableToAdd stays null and is still passed
						// to AddData.
						tableToAdd = Pager.Tables[0];
					}
					if(gGrid != null)
					{
						result = gGrid.AddData(tableToAdd, true);
					}
					else
					{
						// On the state path the AddData result is not kept, so this method reports
						// success there.
						gsGrid.AddData(tableToAdd, false);
					}
				}
			}
			return result;
		}
		#endregion
	}
}
