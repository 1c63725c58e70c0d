using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// Page of the column-index link add and edit dialog.
	/// </summary>
	public class ColumnIndexLinkPage : Welririx.UI.Web.Controls.Page
	{
		protected Grid CheckConstraintsGrid;
		protected GridColumn CommonIDColumn;
		protected GridColumn descriptionColumn;
		protected GridColumn EnumCollectionColumn;
		protected GridColumn AddedByColumn;
		protected GridColumn DateAddedColumn;
		protected GridColumn ModifiedByColumn;
		protected GridColumn ModifiedDateTimeColumn;

		protected EditBox TableEditBox;
		protected EditBox ColumnOrderEditBox;
		protected EditBox ColumnEditBox;
		protected EditBox IndexEditBox;

		protected GroupBox ColumnIndexLinkPropertiesGroupBox;

		protected NavigationBar NavigationBar;
		
		/// <summary>
		/// These internal accessors let ColumnIndexLinkApplet reach the page's protected controls
		/// to disable them and change the navigation bar.
		/// </summary>
		internal Welririx.UI.Web.Controls.NavigationBar NavBar
		{
			get
			{
				return NavigationBar;
			}
		}

		internal EditBox TableEditBoxControl
		{
			get
			{
				return TableEditBox;
			}
		}

		internal EditBox ColumnOrderEditBoxControl
		{
			get
			{
				return ColumnOrderEditBox;
			}
		}

		internal EditBox ColumnEditBoxControl
		{
			get
			{
				return ColumnEditBox;
			}
		}

		internal EditBox IndexEditBoxControl
		{
			get
			{
				return IndexEditBox;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent must run before base.OnInit so the Load handler is attached
			// before the page lifecycle continues.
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
	}
}
