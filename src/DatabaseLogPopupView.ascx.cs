/*
 * Code-behind for the database log popup. It declares the log grid, the search fields and the
 * filter check boxes, and exposes two of the check boxes internally.
 */
using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	public abstract class DatabaseLogPopup : System.Web.UI.UserControl
	{
		/// <summary>
		/// The check box fields match the IDs that DatabaseLogPopupApplet looks up after its
		/// "SearchCheck_" prefix.
		/// </summary>
		protected EditBox SearchByError;
        protected EditBox SearchBySqlStatement;
        protected Label AddDateTimeLabel;
		protected Grid LogGrid;
		protected CheckBox IncludeSuccessEntriesCheckBox;
		protected GroupBox DatabaseLogGroupBox;
		protected CheckBox RecentEntriesCheckBox;
        protected CheckBox IncludeWarningEntriesCheckBox;
		protected SearchRange AddedDateTimeSearchRange;

		internal CheckBox IncludeSuccessEntriesCheckBoxControl
		{
			get { return IncludeSuccessEntriesCheckBox; }
		}

		internal CheckBox RecentEntriesCheckBoxControl
		{
			get { return RecentEntriesCheckBox; }
		}

		#region Web Form Designer generated code

		/// <summary>
		/// Fixes the control's own ID to DatabaseLogPopupUserCntrl.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID = "DatabaseLogPopupUserCntrl";
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}
	}
}
