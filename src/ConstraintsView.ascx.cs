/*
 * Code-behind for the constraints list user control. It declares the ConstraintsGrid and its
 * columns, which ConstraintsApplet finds by ID and fills cell by cell. OnInit attaches Page_Load,
 * which is empty.
 */
using System;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	/// <summary>
	/// Abstract, so only the control built from the markup is instantiated.
	/// </summary>
	public abstract class ConstraintsView : System.Web.UI.UserControl
	{
		/// <summary>
		/// Each GridColumn field binds the column of the same ID in the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn ConstraintKeyColumn;
		protected Welririx.UI.Web.Controls.GridColumn TypeColumn;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn DescriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn IdentitySeedColumn;
		protected Welririx.UI.Web.Controls.GridColumn IdentityStepColumn;
		protected Welririx.UI.Web.Controls.GridColumn ZequenceColumn;
		protected Welririx.UI.Web.Controls.GridColumn DeleteRuleColumn;
		protected Welririx.UI.Web.Controls.GridColumn CardinalityChildColumn;
		protected Welririx.UI.Web.Controls.GridColumn CardinalityParentColumn;
		protected Welririx.UI.Web.Controls.GridColumn CardinalityUsedByAppColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedDateColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedDateColumn;
		/// <summary>
		/// ConstraintsApplet finds this grid by ControlDecorator plus "ConstraintsGrid", so the ID
		/// must stay the same in the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid ConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn OldKeyColumn;

		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is attached first.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit (e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load +=new EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
