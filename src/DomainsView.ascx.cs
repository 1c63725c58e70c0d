/*
 * Code-behind for the user control that DomainsApplet shows. It holds fields for the domains grid
 * and its columns, which ASP.NET fills from the controls with matching IDs in the markup. OnInit
 * hooks the empty Page_Load handler before calling the base, and the class holds no other logic.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{

    public abstract class DomainsView : UserControl
    {
        protected GridColumn CommonIDColumn;
        protected GridColumn ColumnKeyColumn;
        protected GridColumn gridColumn1;
        protected GridColumn CheckConstraintsColumn;
        protected GridColumn ColumnDescription;
        protected GridColumn SqlTypeColumn;
        protected GridColumn LengthColumn;
        protected GridColumn RequiredColumn;
        protected GridColumn RemarksColumn;
        protected GridColumn DefaultValueColumn;
        protected GridColumn AddedByColumn;
        protected GridColumn AddDateTimeColumn;
        protected GridColumn LastModifiedColumn;
        protected GridColumn LastModifiedDateTimeColumn;
        /// <summary>
        /// The applet reaches this grid through the DomainsGrid ID, both for its GridState and for
        /// permission settings.
        /// </summary>
        protected Grid DomainsGrid;
        protected GridColumn OldKeyColumn;
        private void Page_Load(System.Object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }
    }
}
