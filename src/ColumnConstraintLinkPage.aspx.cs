/*
 * Code-behind for the modal column-constraint link dialog, exposing its designer-bound edit boxes
 * and navigation bar through internal read-only properties. ColumnConstraintLinkApplet casts its
 * Page to this type and uses these accessors to hide, disable, require or reconfigure the
 * controls, so all dialog behaviour lives in the applet and the page has no load logic of its own.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	/// <summary>
	/// Page for creating or editing a column-constraint link.
	/// </summary>
	public class ColumnConstraintLinkPage : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// These protected fields are filled by ASP.NET from the markup controls whose IDs match
		/// their names, so renaming one without changing the markup leaves it null.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox ColumnPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.Grid CheckConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn descriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn EnumCollectionColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedDateTimeColumn;
		protected Welririx.UI.Web.Controls.EditBox ConstraintEditBox;
		protected Welririx.UI.Web.Controls.EditBox TableEditBox;
		protected Welririx.UI.Web.Controls.EditBox ColumnOrderEditBox;
		protected Welririx.UI.Web.Controls.EditBox ColumnEditBox;
		protected Welririx.UI.Web.Controls.EditBox ReferencedTableEditBox;
		protected Welririx.UI.Web.Controls.EditBox ReferencedColumnEditBox;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

		/// <summary>
		/// The applet addresses buttons by index: it sets the click rule on item 0 in add mode, and
		/// in read-only mode removes item 0 and then retypes item 1, so reordering the bar's items
		/// changes which button each step affects.
		/// </summary>
		internal NavigationBar NavBar
		{
			get 
			{
				return this.NavigationBar;
			}
		}

		internal EditBox ConstraintEditBoxControl
		{
			get 
			{
				return this.ConstraintEditBox;
			}
		}

		internal EditBox TableEditBoxControl
		{
			get 
			{
				return this.TableEditBox;
			}
		}

		internal EditBox ColumnOrderEditBoxControl
		{
			get 
			{
				return this.ColumnOrderEditBox;
			}
		}

		internal EditBox ColumnEditBoxControl
		{
			get 
			{
				return this.ColumnEditBox;
			}
		}

		internal EditBox ReferencedColumnEditBoxControl
		{
			get 
			{
				return this.ReferencedColumnEditBox;
			}
		}

		/// <summary>
		/// Hidden for primary or unique key constraints and made required for foreign key
		/// constraints.
		/// </summary>
		internal EditBox ReferencedTableEditBoxControl
		{
			get 
			{
				return this.ReferencedTableEditBox;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		
		}

		#region Web Form Designer generated code
		
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the page ID and the Load handler are set
		/// before the Init event is raised.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// 
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID = "ColumnCheckConstraintAddEditPage";
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
