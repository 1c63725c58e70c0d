/*
 * Abstract user control base for column sub-views: it declares a grid and its grid columns as
 * protected fields for subclasses and hooks an empty load handler during initialization. The grid
 * is also exposed internally so other classes in the assembly can reach it without subclassing.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Web.Security;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
	
namespace Welririx.MetaData
{
	/// <summary>
	/// Abstract base class for the column sub-views in the MetaData Applet.
	/// </summary>
	public abstract class ColumnsView : System.Web.UI.UserControl
	{

		#region Control Declarations

		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn ColumnKeyColumn;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.GridColumn CheckConstraintsColumn;
		protected Welririx.UI.Web.Controls.GridColumn ColumnDescription;
		protected Welririx.UI.Web.Controls.GridColumn SqlTypeColumn;
		protected Welririx.UI.Web.Controls.GridColumn LengthColumn;
		protected Welririx.UI.Web.Controls.GridColumn RequiredColumn;
		protected Welririx.UI.Web.Controls.GridColumn RemarksColumn;
		protected Welririx.UI.Web.Controls.GridColumn DefaultValueColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddDateTimeColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedDateTimeColumn;
		protected Welririx.UI.Web.Controls.Grid ColumnsGrid;
		protected Welririx.UI.Web.Controls.GridColumn OldKeyColumn;

		#endregion
        /// <summary>
        /// The ColumnsGrid field is protected, so this property gives classes in the same assembly
        /// access to the same grid instance.
        /// </summary>
        internal Grid ColumnsGridControl
        {
            get { return this.ColumnsGrid; }
        }
			
		/// <summary>
		/// Attached to Load in InitializeComponent; per-load logic for every sub-view would go
		/// here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// Called before base.OnInit raises Init, so the Load handler is attached before Load
			// fires.
			InitializeComponent();
			base.OnInit(e);
		}
			
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
