/*
 * Backs the page for adding or editing a single constraint. It declares the form's controls:
 * description, table, name, common ID, delete rule, link flag, identity seed and step, constraint
 * type, the two cardinality lists and the linked-columns grid. Internal read-only properties
 * expose these controls to other code in the same assembly. OnInit attaches Page_Load, which is
 * empty, so the page does no work of its own while loading.
 */
using System;
using System.Web;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
    /// <summary>
    /// Inherits InfoViewerPage, and every field below is a protected control that the page markup
    /// binds by field name.
    /// </summary>
    public class ConstraintAddEditPage : InfoViewerPage
    {
        #region Controls
        /// <summary>
        /// Renaming any of these control fields also requires renaming the matching control ID in
        /// the markup, or the field stays null.
        /// </summary>
        protected EditBox               DescriptionEditBox;

        protected EditBox               TableEditBox;
        protected EditBox               NameEditBox;
        protected EditBox               CommonIDEditBox;
        protected DropDownBox           DeleteRuleDropDownBox;
        protected CheckBox              LinkCheckBox;

        /// <summary>
        /// Grid listing the columns that take part in the constraint, with the column definitions
        /// declared just below it.
        /// </summary>
        protected Grid                  LinkedColumnsGrid;
        protected DropDownBox           ConstraintTypeDropDownBox;

        protected GridColumn            ColumnOrderColumn;
        protected GridColumn            ColumnNameColumn;
        protected GridColumn            ColumnKeyColumn;
        protected GridColumn            ReferencedTableColumn;
        protected GridColumn            ReferencedColumnColumn;
        protected GridColumn            LinkKeyColumn;

        /// <summary>
        /// The cardinality lists and labels are declared in child/parent pairs, with separate end
        /// labels for each side.
        /// </summary>
        protected DropDownBox           CardinalityChildDropDownBox;
        protected DropDownBox           CardinalityParentDropDownBox;
        protected Label                 CardinalityChildLabel;
        protected Label                 CardinalityParentLabel;

        protected GroupBox				ConstraintPropertiesGroupBox;
        protected EditBox				IdentitySeedEditBox;
        protected EditBox				IdentityStepEditBox;
        protected Label						CardinalityChildLabelEnd;
        protected Label						CardinalityParentLabelEnd;

        protected NavigationBar			NavigationBar;
        #endregion

        #region Controls Attributes
        /// <summary>
        /// The "Control" accessors below only return the protected fields, so external code can
        /// read the controls but cannot replace them.
        /// </summary>
        internal NavigationBar NavBar
        {
            get { return NavigationBar; }
        }
        internal Grid LinkedColumnsControl
        {
            get { return LinkedColumnsGrid ; }
        }
        internal EditBox DescriptionEditBoxControl
        {
            get { return DescriptionEditBox ; }
        }
        internal EditBox TableEditBoxControl
        {
            get { return TableEditBox ; }
        }
        internal EditBox NameEditBoxControl
        {
            get { return NameEditBox ; }
        }
        internal EditBox CommonIDEditBoxControl
        {
            get { return CommonIDEditBox ; }
        }
        internal DropDownBox DeleteRuleDropDownBoxControl
        {
            get { return DeleteRuleDropDownBox ; }
        }
        internal CheckBox LinkCheckBoxControl
        {
            get { return LinkCheckBox ; }
        }
        internal DropDownBox ConstraintTypeDropDownBoxControl
        {
            get { return ConstraintTypeDropDownBox ; }
        }
        internal DropDownBox CardinalityChildDropDownBoxControl
        {
            get { return CardinalityChildDropDownBox; }
        }
        internal DropDownBox CardinalityParentDropDownBoxControl
        {
            get { return CardinalityParentDropDownBox; }
        }
        internal EditBox IdentitySeedEditBoxControl
        {
            get { return IdentitySeedEditBox ; }
        }
        internal EditBox IdentityStepEditBoxControl
        {
            get { return IdentityStepEditBox ; }
        }
        #endregion

        #region Constructors
        #endregion

        #region Overrides
        #endregion

        #region Page_Load
        private void Page_Load(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
		/// base page's initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Attaches Page_Load to the Load event, and nothing else.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
        #endregion
    }
}
