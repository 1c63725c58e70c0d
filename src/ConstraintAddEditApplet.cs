#region Using List

//-----------------------------------------------------------------------

// System Namespaces

//-----------------------------------------------------------------------

using System;
using System.Collections;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

//-----------------------------------------------------------------------

// Welririx Namespaces

//-----------------------------------------------------------------------

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.MetaData;

#endregion

namespace Welririx.MetaData
{
	/// <summary>
	///		Description of ConstraintAddEdit.
	/// </summary>
	public class ConstraintAddEditApplet : InfoViewerApplet
	{
		/// <summary>
		/// The constructor sets nothing. The keys and flags come either from InitView, when the
		/// dialog is first opened, or from RetrieveStateSettings on later requests.
		/// </summary>
		public ConstraintAddEditApplet()
		{

		}

		#region Constants

		// Class Monikers
		private const string ColumnConstraintLinkClass = "Welririx.MetaData.ColumnConstraintLink";
		private const string ColumnConstraintLinkCollectionClass = "Welririx.MetaData.ColumnConstraintLinkCollection";
		private const string ConstraintClass = "Welririx.MetaData.Constraint";
        private const string TableClass = "Welririx.MetaData.Table";
        private const string TableCollectionClass = "Welririx.MetaData.TableCollection";
		
        // Component Monikers
        private const string ColumnConstraintLinkAddAppletMoniker = "Welririx.MetaData.ColumnConstraintLinkApplet";
        private const string ColumnConstraintLinkEditAppletMoniker = "Welririx.MetaData.ColumnConstraintLinkApplet";
        /// <summary>
        /// AddData opens this child applet when a failed add reports a column type mismatch. Its
        /// answer arrives in OnChangeForeignKeyTypeDialogClose.
        /// </summary>
        private const string ChangeForeignKeyColTypeMoniker = "Welririx.MetaData.ChangeForeignKeyColTypeApplet";

		// Component ID's
        private const string ConstraintID = "Constraint";
        private const string TableID = "Table";
        /// <summary>
        /// This collection is created lazily by OnDeleteColumnConstraintLink. SaveData reads it and
        /// deletes its links inside the save transaction, so removed links stay in the database
        /// until the user saves.
        /// </summary>
        private const string DeletedColumnConstraintLinksID = "DeletedColumnConstraintLinks";

        private const string CardinalityChildLabelID = "CardinalityChildLabel";
        private const string CardinalityChildLabelEndID = "CardinalityChildLabelEnd";
        private const string CardinalityChildDropDownBoxID = "CardinalityChildDropDownBox";
        private const string CardinalityParentLabelID = "CardinalityParentLabel";
        private const string CardinalityParentLabelEndID = "CardinalityParentLabelEnd";
        private const string CardinalityParentDropDownBoxID = "CardinalityParentDropDownBox";
        private const string CommonIDEditBoxID = "CommonIDEditBox";
        private const string ConstraintTypeDropDownBoxID = "ConstraintTypeDropDownBox";
        private const string DeleteRuleDropDownBoxID = "DeleteRuleDropDownBox";
        private const string IdentitySeedEditBoxID = "IdentitySeedEditBox";
        private const string IdentityStepEditBoxID = "IdentityStepEditBox";
        private const string LinkCheckBoxID = "LinkCheckBox";
        private const string LinkedColumnsGridID = "LinkedColumnsGrid";
        private const string NameEditBoxID = "NameEditBox";

        private const string AddDialogTitle = "Add Constraint";

		private const string CardinalityDefaultLinkedTableName = "linked table";
        private const string CardinalityDefaultParentTableName = "parent table";
        /// <summary>
        /// The label is built as CardinalityLabelBeginning + table name + CardinalityLabelMiddle,
        /// followed by a separate end label. With a table named Fam.Orders this gives "One
        /// 'Fam.Orders' record must have ".
        /// </summary>
        private const string CardinalityLabelBeginning = "One '";
        private const string CardinalityLabelMiddle = "' record must have ";
        private const string CardinalityLabelEnd = " record(s)";

        private const string EditDialogTitle = "Edit Constraint";

        private const string ForeignKeyDefaultCommonIDPrefix = "";
        private const string ForeignKeyDefaultCommonIDSuffix = "??";
        private const string ForeignKeyDefaultNamePrefix = "FK_";
        private const string ForeignKeyDefaultNameSuffix = "_";

        private const string PrimaryKeyDefaultCommonIDPrefix = "";
        private const string PrimaryKeyDefaultCommonIDSuffix = "PrimaryKey";
        private const string PrimaryKeyDefaultNamePrefix = "PK_";
        private const string PrimaryKeyDefaultNameSuffix = "";

        private const string UniqueKeyDefaultCommonIDPrefix = "";
        private const string UniqueKeyDefaultCommonIDSuffix = "_??_Unique";
        private const string UniqueKeyDefaultNamePrefix = "U_";
        private const string UniqueKeyDefaultNameSuffix = "";

        /// <summary>
        /// These are the keys under which SaveStateSettings stores the four fields between
        /// requests. RetrieveStateSettings reads them back under the same keys.
        /// </summary>
        private const string TableKeySVID = "TableKey";
        private const string ConstraintKeySVID = "ConstraintKey";
        private const string IsAddDialogSVID = "IsAddDialog";
        private const string IsMandatoryConstraintSVID = "IsMandatory";

		private const string PrimaryKeyPrefix = "PK_";
		private const string ForeignKeyPrefix = "FK_";

        private const string CascadeDeleteCantLoopBack =
            "A foreign key reference of a table back onto itself cannot cascade.\"";
        private const string ForeignKeyPrefixMissingMessage =
            "The name of a foreign key constraint must start with \"FK_\"";
        private const string NameTooLongMessage =
            "The length of the constraint name must be no longer than {0} characters";
        private const string PrimaryKeyPrefixMissingMessage =
            "The name of a primary key constraint must start with \"PK_\"";
		private const string CommonIDInvalidMessage =
            "Needs to start with an underscore or a letter and only contain letters, numbers and underscores.";

        /// <summary>
        /// InitialLoad selects this type in the drop-down for a new constraint. InitView sets the
        /// constraint's own Type to ForeignKey directly.
        /// </summary>
        private const ConstraintType DefaultConstraintType = ConstraintType.ForeignKey;
        internal const int DefaultIdentitySeed = 1000;
        internal const int DefaultIdentityStep = 1;

        /// <summary>
        /// When a column's domain has this key, the grids show the column's own name. Any other
        /// domain key makes them show the domain's name.
        /// </summary>
        private const int NullPrimaryKey = 1;
        /// <summary>
        /// ValidatePageControls rejects names longer than this. A 31-character name fails, and a
        /// 30-character name passes.
        /// </summary>
        private const int ConstraintMaxNameLength = 30;

		#endregion

		/// <summary>
		/// When this flag is true, InitialLoad disables every edit control and turns the second
		/// remaining nav button into Close. It is kept across requests through the IsMandatory
		/// state value.
		/// </summary>
		private bool isMandatoryConstraint = false;

		/// <summary>
		/// These start at -1 until InitView or RetrieveStateSettings assigns them. AddData
		/// overwrites constraintKey with the new constraint's key after a successful add, so
		/// CloseView receives the real key.
		/// </summary>
		private int tableKey = -1;
        private int constraintKey = -1;
        private bool isAddDialog = true;

        /// <summary>
        /// This is the entry point that opens the dialog. It records the mode and keys, registers a
        /// constraint component and a table component in CompList, and opens the page. InitView
        /// must run before the page loads, because InitialLoad and every handler look these
        /// components up by ID.
        /// </summary>
        public Result InitView(
            bool isAddDialog,
			int tableKey,
            int constraintKey,
			bool isMandatoryConstraint)
        {
            // The results of the load, the window opening and the viewer setup are accumulated
            // with +=. A failure in any step is therefore carried in the returned result instead
            // of stopping the later steps.
            Result result = Result.Success;
			
			// store state information
			this.isAddDialog = isAddDialog;
			this.tableKey = tableKey;
			this.constraintKey = constraintKey;
			this.isMandatoryConstraint = isMandatoryConstraint;

            // initialize the constraint
            IConstraint constraint =
                (IConstraint) ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);
            constraint.PrimaryKey = constraintKey;
            // In edit mode the constraint and its existing column links are loaded from the
            // database. In add mode nothing is loaded, and the new constraint gets the foreign key
            // type with identity seed 1000 and step 1.
            if (!isAddDialog)
            {
                result += constraint.LoadByKey();
                result += constraint.ColumnConstraintLinks.Load(false);
            }
            else
            {
                constraint.Type = ConstraintType.ForeignKey;
                constraint.IdentitySeed = DefaultIdentitySeed;
                constraint.IdentityStep = DefaultIdentityStep;
            }
            AddComponent(constraint, ConstraintID);

            // initialize the table
            ITable table =
                (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            // The table registered under TableID is the one ApplyUserPermissions later reads to
            // find the product family owner.
            result += table.LoadByKey();
            AddComponent(table, TableID);

			// open the window
            result += OpenWindow(PagePath + "/ConstraintAddEditPage.aspx", 900, 836, WindowOptions.None);
            // The info viewer is started on this constraint's key under ConstraintID. This wires
            // the Info Next/Previous overrides below to the same component.
            result += InitInfoViewer(constraintKey, ConstraintID);

			return result;
		}

		protected override string PageUrl
		{
			get { return PagePath + "/ConstraintAddEditPage.aspx"; }
		}

        /// <summary>
        /// The first page load fills the page. It fills the drop-downs, selects their current
        /// values, applies the mandatory and permission locks, sets the type-dependent labels and
        /// fills the linked-columns grid from the constraint's links. It stops at once if the base
        /// load fails.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            if (result.HasFailed)
                return result;

            // set the constraint type
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

            // set the table component to the variable table
            ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            table.LoadByKey();
            constraint.Table = table;
            ConstraintAddEditPage page;
            // In add mode, the first nav bar button is given the click rule "AddData".
            if (isAddDialog)
            {
                page = Page as ConstraintAddEditPage;
                page.NavBar[0].ClickRuleId = "AddData";
            }
            
            // If Editing load the columns so they can be access since the user will not be able
            // to be altered
            if (!isAddDialog)
            {
                table.Columns.Load();
            }

            // Update the linked columns selection combo
            // if no columns on table enable the disable the add / edit buttons
            if( !isAddDialog && table.Columns.Count <= 0 )
            {
                page = Page as ConstraintAddEditPage;
                page.LinkedColumnsControl.CanAdd = false;
                page.LinkedColumnsControl.CanEdit = false;
            }

            // populate the constraint type drop
            // down box
            foreach (string typeString in Enum.GetNames(typeof(ConstraintType)))
            {
                // The "None" member of ConstraintType is not offered as a choice. Every other enum
                // name is added with the same string as both text and value.
                if (typeString != "None")
                {
                    result += Page.AddCommand(
                        new CmdAddDropDownSelection(ConstraintTypeDropDownBoxID, typeString, typeString));
                }
            }

            // select the current constraint type or the default constraint type
            if (isAddDialog)
            {
                string constraintTypeStr = Converter.CastToString(DefaultConstraintType);
                result += Page.AddCommand(
                    new CmdSetControlValue(ConstraintTypeDropDownBoxID, constraintTypeStr));
            }
            else
            {
                string constraintTypeStr = Converter.CastToString(constraint.Type);
                result += Page.AddCommand(
                    new CmdSetControlValue(ConstraintTypeDropDownBoxID, constraintTypeStr));
            }

            // populate the update/delete rule drop down boxes
            foreach (string ruleString in Enum.GetNames(typeof(DeleteRule)))
            {
                result += Page.AddCommand(
                    new CmdAddDropDownSelection(DeleteRuleDropDownBoxID, ruleString, ruleString));
            }
            string deleteRuleStr = Converter.CastToString(constraint.DeleteRule);
            result += Page.AddCommand(
                new CmdSetControlValue(DeleteRuleDropDownBoxID, deleteRuleStr));

            // populate the cardinality drop down boxes
            foreach (string cardinality in Enum.GetNames(typeof(CardinalityRelation)))
            {
                result += Page.AddCommand(
                    new CmdAddDropDownSelection(CardinalityChildDropDownBoxID, cardinality, cardinality));
            }
            foreach (string cardinality in Enum.GetNames(typeof(CardinalityRelation)))
            {
                result += Page.AddCommand(
                    new CmdAddDropDownSelection(CardinalityParentDropDownBoxID, cardinality, cardinality));
            }

            // if this is a mandatory constraint, disable editting of this control
            if (isMandatoryConstraint)
            {
                page = Page as ConstraintAddEditPage;
                page.LinkedColumnsControl.Enabled = false;
                page.DescriptionEditBoxControl.Enabled = false;
                page.TableEditBoxControl.Enabled = false;
                page.NameEditBoxControl.Enabled = false;
                page.CommonIDEditBoxControl.Enabled = false;
                page.DeleteRuleDropDownBoxControl.Enabled = false;    
                page.LinkCheckBoxControl.Enabled = false;    
                page.ConstraintTypeDropDownBoxControl.Enabled = false;
                page.CardinalityChildDropDownBoxControl.Enabled = false;
                page.CardinalityParentDropDownBoxControl.Enabled = false;
                page.IdentitySeedEditBoxControl.Enabled = false;
                page.IdentityStepEditBoxControl.Enabled = false;
                // Removing item 0 shifts the remaining buttons down. NavBar[1] therefore refers to
                // the button that was third before the removal, and that button becomes Close.
                page.NavBar.Items.RemoveAt(0);
                page.NavBar[1].PredefinedType = Welririx.UI.Web.Controls.Button.PredefinedButtons.Close;
            }

            // set the labels
            result += ApplyConstraintTypeSelection();

            // populate the column constraint link grid
            Grid linkedColumnsGrid = FindControl(LinkedColumnsGridID) as Grid;
            string rowKey;
            foreach (IColumnConstraintLink columnLink in constraint.ColumnConstraintLinks)
            {
                rowKey = null;

                // Each row is keyed by the link's column primary key. OnEditColumnConstraintLink
                // and OnDeleteColumnConstraintLink later map grid keys back to links through that
                // same column key.
                if ((int) columnLink.Column.Domain.PrimaryKey != NullPrimaryKey)
                {
                    rowKey = linkedColumnsGrid.AddRow(columnLink.Column.PrimaryKey);
                    result += linkedColumnsGrid.SetCellData(
                        rowKey, "ColumnNameColumn", columnLink.Column.Domain.Name);
                }
                else
                {
                    rowKey = linkedColumnsGrid.AddRow(columnLink.Column.PrimaryKey);
                    result += linkedColumnsGrid.SetCellData(
                        rowKey, "ColumnNameColumn", columnLink.Column.Name);
                }
                result += linkedColumnsGrid.SetCellData(
                    rowKey, "ColumnOrderColumn", columnLink.ColumnOrder);

                result += linkedColumnsGrid.SetCellData(
                    rowKey, "ReferencedTableColumn", columnLink.ReferencedColumn.Table.Name);
                if ((int) columnLink.ReferencedColumn.Domain.PrimaryKey != NullPrimaryKey)
                {
                    result += linkedColumnsGrid.SetCellData(
                        rowKey, "ReferencedColumnColumn", columnLink.ReferencedColumn.Domain.Name);
                }
                else
                {
                    result += linkedColumnsGrid.SetCellData(
                        rowKey, "ReferencedColumnColumn", columnLink.ReferencedColumn.Name);
                }
            }

            // Permissions are applied last. If the table belongs to the owner checked there, the
            // controls are disabled even after the mandatory or type settings above were applied.
            result += ApplyUserPermissions();

            return result;
        }

        /// <summary>
        /// The base defaults run first. If they succeed, CompList is emptied, and the base defaults
        /// run a second time against the empty list. The second run happens only when the first one
        /// succeeded.
        /// </summary>
        protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();
			if(result.IsSuccess)
				CompList.Clear();

			if(result.IsSuccess)
				result = base.SetDefaultValues();			
			return result;
		}

        /// <summary>
        /// The casts unbox values written by SaveStateSettings. If a key is missing, the null value
        /// makes the int and bool unboxing throw, so SaveStateSettings must have run on an earlier
        /// request.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();
            if (result.IsSuccess)
            {
                tableKey = (int) GetStateValue(TableKeySVID);
                constraintKey = (int) GetStateValue(ConstraintKeySVID);
                isAddDialog = (bool) GetStateValue(IsAddDialogSVID);
                isMandatoryConstraint = (bool)GetStateValue(IsMandatoryConstraintSVID);
            }
            return result;
        }

        /// <summary>
        /// The four fields are stored on every save, whatever the value of final.
        /// CleanUpStateSettings removes the same four keys.
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            SaveStateValue(TableKeySVID, tableKey);
            SaveStateValue(ConstraintKeySVID, constraintKey);
            SaveStateValue(IsAddDialogSVID, isAddDialog);
            SaveStateValue(IsMandatoryConstraintSVID, isMandatoryConstraint);
            
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(TableKeySVID);
            ClearStateValue(ConstraintKeySVID);
            ClearStateValue(IsAddDialogSVID);
            ClearStateValue(IsMandatoryConstraintSVID);
        }

        /// <summary>
        /// The link is appended to the constraint's in-memory link collection only. It reaches the
        /// database later, when SaveData or AddData saves the constraint with
        /// ProcessCollectionsRecursively set.
        /// </summary>
        public Result AddColumnConstraintLink(IColumnConstraintLink columnConstraintLink)
        {
            Result result = Result.Success;

            // add the constraint link to the constraint
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);
            constraint.ColumnConstraintLinks.Add(columnConstraintLink);

            return result;
        }

        /// <summary>
        /// This saves the dialog. New constraints go to AddData. For an existing constraint the
        /// name is uppercased, the column requirements are set, pending link deletions are run and
        /// the constraint is updated, all in one transaction. The window closes only when
        /// everything succeeded.
        /// </summary>
        public Result SaveData()
        {
			Result result = Result.Success;

			if (isAddDialog)
			{
				result = AddData();
				return result;
			}
			
			// make sure the data is valid
			if (! ValidatePageControls())
				return Result.Success;

			// save to the database
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);
            constraint.Name = constraint.Name.ToUpper();
            // ProcessCollectionsRecursively makes Update save the constraint's link collection
            // along with the constraint itself.
            constraint.ProcessCollectionsRecursively = true;
            constraint.BeginTransaction();
            try
			{
				// toggle have null optional data defines
                SetContraintRequirements(constraint);

                // delete any pending deleted links
                IColumnConstraintLinkCollection deletedLinks = (IColumnConstraintLinkCollection)CompList.GetByID(DeletedColumnConstraintLinksID);
                if (deletedLinks != null)
                {
                    foreach (IColumnConstraintLink deletedLink in deletedLinks)
                    {
                        // A link added and removed again in this dialog has no row, so its delete
                        // finds nothing and is no failure.
                        Result deleteResult = deletedLink.Delete();
                        if (!deleteResult.IsNoDataFound)
                            result += deleteResult;
                    }
                }

                // update the constraint
                result += constraint.Update();
                // SetTableModified runs only after the constraint update succeeds, and its result
                // is added to the overall result. The commit follows regardless of what
                // SetTableModified returned.
                if (result.IsSuccess)
                {
                    result += SetTableModified();
                    constraint.CommitTransaction();
                }
                else
                {
                    constraint.RollBackTransaction();                    
                }
            }
            catch (Exception exception)
            {
                constraint.RollBackTransaction();
                // The empty error result makes result.IsSuccess false, so the window stays open
                // after an exception. The error box shows the exception to the user.
                result += new Result(0L, ResultSeverity.Error, string.Empty);
                OpenErrorBox(exception);
            }

            // close the window
            if (result.IsSuccess)
                result += CloseView(constraintKey);

            return result;
        }

        /// <summary>
        /// For each link, this makes sure the referenced table is flagged as having a null record.
        /// It also gives the linking column a default value when it has none: a single space for
        /// DateTime, Date and SmallDateTime columns, and "1" for all other types. Every linking
        /// column is updated, whether or not its default changed.
        /// </summary>
        private void SetContraintRequirements(IConstraint constraint)
        {
            // loop thru the column link components and enforce the criteria
            IColumn column;
            IColumn referencedColumn;
            bool isDate;
            foreach (IColumnConstraintLink link in constraint.ColumnConstraintLinks)
            {
                column = link.Column;
                referencedColumn = link.ReferencedColumn;

                // toggle the null record requirements if required
                if (! referencedColumn.Table.HasANullRec)
                {
                    referencedColumn.Table.HasANullRec = true;
                    referencedColumn.Table.Update();
                }

                // set the default value for the column if a default has not yet been specified
                if (String.IsNullOrWhiteSpace(column.DefaultValue))
                {
                    isDate = column.SqlType == SqlDatabaseType.DateTime
                        || column.SqlType == SqlDatabaseType.Date
                        || column.SqlType == SqlDatabaseType.SmallDateTime;
                    if (isDate)
                    {
                        column.DefaultValue = " ";
                    }
                    else
                    {
                        column.DefaultValue = "1";    // number fields need to be different from 0
                    }   
                }
                column.Update();
            }
        }

        /// <summary>
        /// This adds a new constraint. After validation, the constraint is uppercased and prepared,
        /// then added in a transaction that also stamps the table as modified. On success the new
        /// key is stored and the window closes. A failure whose description mentions "same sql
        /// type" opens the column type dialog instead.
        /// </summary>
        public Result AddData()
        {
			Result result = Result.Success;

			// make sure the data is valid
			if (! ValidatePageControls())
				return Result.Success;

			// get associated table
			ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			table.LoadByKey();
			
			// add the data
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);
            constraint.ProcessCollectionsRecursively = true;
            constraint.Name = constraint.Name.ToUpper();

			// toggle have null optional data defines
            SetContraintRequirements(constraint);
	
            // perform the add
			result += constraint.BeginTransaction();
			try
			{
                result += constraint.Add();
                if (result.IsSuccess)
                {
                    result += SetTableModified();
                    result += constraint.CommitTransaction();
                    // The key assigned by Add replaces the -1 held for a new constraint, so
                    // CloseView receives the new constraint's key.
                    constraintKey = (int) constraint.PrimaryKey;
                }
                else
                {
                    result += constraint.RollBackTransaction();
                }
            }
            catch (Exception exception)
            {
                result += constraint.RollBackTransaction();
                result += new Result(0L, ResultSeverity.Error, string.Empty);
                OpenErrorBox(exception);
            }

			// close the window
			if (result.IsSuccess)
				result += CloseView(constraintKey);
			else if (result.Description.IndexOf("same sql type") != -1)
            {
				result = CallChildApplet(
					ChangeForeignKeyColTypeMoniker,
					new EventDelegate(OnChangeForeignKeyTypeDialogClose));
			}

			return result;
        }

		/// <summary>
		/// After the base viewer moves to another record, the parts of the page not filled by
		/// binding are rebuilt for the record now shown.
		/// </summary>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result result = base.InfoNextButtonClicked(val,windowClosed);
			result += RefreshNonBoundItems();
			return result;
		}

		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result result = base.InfoPreviousButtonClicked(val,windowClosed);
			result += RefreshNonBoundItems();
			return result;
		}

        /// <summary>
        /// This handler does nothing and always returns Success.
        /// </summary>
        public Result OnNextButtonClicked()
        {
			Result result = Result.Success;
            return result;
        }
		/// <summary>
		/// This opens the link dialog in add mode. Primary and unique keys open it as a primary-key
		/// dialog. The new link already points at this constraint, and the current link count is
		/// passed along. The link is not added to the constraint here.
		/// </summary>
		public Result OnNewColumnConstraintLink()
        {
			Result result = Result.Success;
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

			bool isPrimaryKeyDialog = constraint.Type == ConstraintType.PrimaryKey
				|| constraint.Type == ConstraintType.UniqueKey;

			IColumnConstraintLink columnConstraintLink =
				(IColumnConstraintLink) ServerApplication.NewComponent(ColumnConstraintLinkClass, null, CurrentUser);
			columnConstraintLink.Constraint = constraint;

			result += CallChildApplet(
                    ColumnConstraintLinkAddAppletMoniker,
                    new EventDelegate(OnColumnConstraintLinkAddDialogClose),
                    new object[]{true, isPrimaryKeyDialog, columnConstraintLink, constraint.ColumnConstraintLinks.Count});

            return result;
        }
        /// <summary>
        /// The grid row key is the link's column key, so the first link whose column matches is
        /// edited. If no link matches, null is passed to the child applet as the link.
        /// </summary>
        public Result OnEditColumnConstraintLink(object columnKey)
        {
			Result result = Result.Success;
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

			bool isPrimaryKeyDialog = constraint.Type == ConstraintType.PrimaryKey
				|| constraint.Type == ConstraintType.UniqueKey;

			IColumnConstraintLink columnConstraintLinkToEdit = null;
			foreach(IColumnConstraintLink link in constraint.ColumnConstraintLinks)
			{
				if((int)link.Column.PrimaryKey == (int)columnKey)
				{
					columnConstraintLinkToEdit = link;
					break;
				}
			}

			result += CallChildApplet(
                    ColumnConstraintLinkEditAppletMoniker,
                    new EventDelegate(OnColumnConstraintLinkEditDialogClose),
					new object[]{false, isPrimaryKeyDialog, columnConstraintLinkToEdit, constraint.ColumnConstraintLinks.Count});

            return result;
        }

        /// <summary>
        /// Every row the grid reports as deleted has its link moved from the constraint to the
        /// pending-deletion collection, and the remaining column orders are closed up. The
        /// cardinality labels are then refreshed for foreign keys, and the grid is rebuilt. Nothing
        /// is deleted from the database until SaveData.
        /// </summary>
        public Result OnDeleteColumnConstraintLink()
        {
			Result result = Result.Success;

            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

			// get the deleted links collection.  If it has not yet been created, create it
			IColumnConstraintLinkCollection deletedLinks = (IColumnConstraintLinkCollection)CompList.GetByID(DeletedColumnConstraintLinksID);
			// The collection is stored in CompList under its ID, so later requests in the same
			// dialog keep adding to the same pending-deletion list.
			if (deletedLinks == null)
			{
				deletedLinks = (IColumnConstraintLinkCollection)
					ServerApplication.NewComponent(ColumnConstraintLinkCollectionClass, null, CurrentUser);
				AddComponent(deletedLinks, DeletedColumnConstraintLinksID);
			}

			GridState grid = (GetControlValue(LinkedColumnsGridID)) as GridState;
			ArrayList deletedRows = grid.DeletedKeys;

			int deletedColOrder = 0;
			// Each deleted key is handled in turn against the already renumbered collection. The
			// order read from each link is therefore its current order, not the one it had when
			// the dialog opened.
			foreach(int deletedKey in deletedRows)
			{
				IColumnConstraintLink deletedConstraintLink = null;
				foreach(IColumnConstraintLink link in constraint.ColumnConstraintLinks)
				{
					if((int)link.Column.PrimaryKey == deletedKey)
					{
						deletedConstraintLink = link;
						break;
					}
				}

				// mark for deletion
				result += constraint.ColumnConstraintLinks.Remove(deletedConstraintLink);
				result += deletedLinks.Add(deletedConstraintLink);
                // The links after each deleted row move up by one. If rows 2 and 4 are removed
                // from orders 1 to 5, orders 1, 2, 3 remain.
                deletedColOrder = deletedConstraintLink.ColumnOrder;

                foreach (IColumnConstraintLink colLink in constraint.ColumnConstraintLinks)
                {
                    if (colLink.ColumnOrder > deletedColOrder)
                        colLink.ColumnOrder--;
                }
			}
            if (constraint.Type == ConstraintType.ForeignKey)
            {
                result += UpdateCardinalityControls();
            }
			result += PopulateColumnConstraintLinkGrid();
			grid.Refresh(true);
            return result;
        }

        /// <summary>
        /// This handles the answer from the column type dialog. When the first argument reads TRUE
        /// in any case, each linking column whose SQL type differs from its referenced column takes
        /// that column's type and length, and the changes are saved on the table. The add is then
        /// retried through AddData. Any other answer just closes the window.
        /// </summary>
        public Result OnChangeForeignKeyTypeDialogClose(params object[] args)
        {
			Result result = Result.Success;

            // The table is keyed by column Key. Adding the same key twice throws, so each changed
            // column may appear in the links only once.
            Hashtable updatedColumnsHash = new Hashtable();

            SqlDatabaseType referencedType = SqlDatabaseType.Text;
            short referencedLength = 0;

			// note - this applies a poor man's form of partial commit.  This should
			// really be handled with a parent transaction
            // user wants to update the primary key column types
            if (Converter.CastToString(args[0]).ToUpper() == "TRUE")
            {
                // get the child table
				ITable table = (ITable) 
					ServerApplication.NewComponent(TableClass, null, CurrentUser);
				table.PrimaryKey = tableKey;
				table.LoadByKey();

                // build a list of the changed columns
                IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);
                foreach (IColumnConstraintLink link in constraint.ColumnConstraintLinks)
                {
                    // Each changed column is listed with its link's column, so the loop over the
                    // table's columns below gives it the type and length of its own referenced
                    // column.
                    if (link.ReferencedColumn.SqlType != link.Column.SqlType)
                    {
                        referencedType = link.ReferencedColumn.SqlType;
                        referencedLength = link.ReferencedColumn.Length;

                        // change the type of the child column
                        link.Column.SqlType = referencedType;
                        link.Column.Length = referencedLength;

                        // add to the list
                        updatedColumnsHash.Add(link.Column.Key, link.Column);
                    }
                }

                // search for the changed columns
                if (updatedColumnsHash.Count > 0)
                {
                    // The changes were made on the link's own column objects. They are copied onto
                    // the freshly loaded table's matching columns, because those are the objects
                    // that table.Update saves.
                    foreach (IColumn column in table.Columns)
                    {
                        if (updatedColumnsHash.Contains(column.Key))
                        {
                            column.SqlType = ((IColumn)updatedColumnsHash[column.Key]).SqlType;
                            column.Length = ((IColumn)updatedColumnsHash[column.Key]).Length;
                        }
                    }
                }

				// save all the columns at once
				table.ProcessCollectionsRecursively = true;

				// try to commit the change
				table.BeginTransaction();
                try
                {
                    result = table.Update();

					// commit the change
					if (result.IsSuccess)
						result = table.CommitTransaction();
					else
						table.RollBackTransaction();

					// Must reload the constraints because when the constraint
					// links were saved, they set the type of the column to the
					// type of the referenced primary table.  Must restore to 
					// original otherwise it will be saved to the parent table
					AddComponent(constraint,ConstraintID);

					// save the constraint now that the types have been changed
					if (result.IsSuccess)
						result = AddData();
                }
                catch (Exception exception)
				{
					table.RollBackTransaction();
					result += new Result(0L, ResultSeverity.Error, string.Empty);
                    OpenErrorBox(exception);
				}            
            }
            // user doesn't want to update
            else
            {
				// close the window
				result += CloseView(constraintKey);
            }

            return result;
        }

        /// <summary>
        /// After the link dialog closes, the foreign key cardinality labels are recomputed from the
        /// possibly changed first link, and the grid is rebuilt from the constraint's links.
        /// </summary>
        public Result OnColumnConstraintLinkAddDialogClose(params object[] args)
        {
			Result result = Result.Success;
			IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);
            if(constraint.Type == ConstraintType.ForeignKey)
            {
                result += UpdateCardinalityControls();
            }
			result += PopulateColumnConstraintLinkGrid();

			GridState grid = (GetControlValue(LinkedColumnsGridID)) as GridState;
			grid.Refresh(true);
            return result;
        }

		/// <summary>
		/// This works the same way as the add-dialog close handler. Edits made in the child dialog
		/// are read back from the constraint's link collection when the grid is rebuilt.
		/// </summary>
		public Result OnColumnConstraintLinkEditDialogClose(params object[] args)
		{
			Result result = Result.Success;
			IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);
			if(constraint.Type == ConstraintType.ForeignKey)
			{
				result += UpdateCardinalityControls();
			}
			result += PopulateColumnConstraintLinkGrid();

			GridState grid = (GetControlValue(LinkedColumnsGridID)) as GridState;
			grid.Refresh(true);
			return result;
		}

        /// <summary>
        /// Only the bound component's name is uppercased here. The edit box shows the new value
        /// only if it is refreshed from the component.
        /// </summary>
        public Result OnNameChanged()
        {
			Result result = Result.Success;
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

            constraint.Name = constraint.Name.ToUpper();
            return result;
        }

		/// <summary>
		/// Only one primary key and one unique key may exist per table. If the table already has
		/// one of the chosen type, the type is switched back to ForeignKey and a message is shown.
		/// In that case the labels are not re-applied, which is why the flag is named
		/// changeRefused.
		/// </summary>
		public Result OnTypeChanged()
        {
			Result result = Result.Success;
            bool changeRefused = false;
			// change the labels
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);

            // A freshly loaded table supplies the existing constraints. The first one found with
            // the same PrimaryKey or UniqueKey type as the one now selected ends the loop.
            ITable table =
                (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            table.LoadByKey();
            IConstraintCollection constraintCollection = table.Constraints;
            foreach (IConstraint constraintCollectionItem in constraintCollection)
            {
                if (constraintCollectionItem.Type == ConstraintType.PrimaryKey  
                    && constraint.Type == ConstraintType.PrimaryKey)
                {
                    changeRefused = true;
                    constraint.Type = ConstraintType.ForeignKey;

                    OpenMessageBox("A Primary Key already exists");
                    break;
                }
                if (constraintCollectionItem.Type == ConstraintType.UniqueKey
                    && constraint.Type == ConstraintType.UniqueKey)
                {
                    changeRefused = true;
                    constraint.Type = ConstraintType.ForeignKey;

                    OpenMessageBox("A Unique Key already exists");
                    break;
                }

            }

            if (changeRefused == false)
            {
                result += ApplyConstraintTypeSelection();
            }
            return result;
        }

		/// <summary>
		/// The labels are set before the drop-down values. Both parts read the constraint's current
		/// links and cardinalities, so calling this after links change keeps the foreign key
		/// section consistent.
		/// </summary>
		protected Result UpdateCardinalityControls()
		{
			Result result = Result.Success;
			result += SetCardinalityChildLabel();
			result += SetCardinalityParentLabel();
			result += PopulateCardinalityChildDropDownBox();
            result += PopulateCardinalityParentDropDownBox();
			return result;
		}

        /// <summary>
        /// The constraint's current child cardinality, converted to its enum name, is pushed as the
        /// selected value of the child drop-down.
        /// </summary>
        protected Result PopulateCardinalityChildDropDownBox()
        {
			Result result = Result.Success;
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

            string cardinalityChild = Converter.CastToString(constraint.CardinalityChild);
            result += Page.AddCommand(new CmdSetControlValue(CardinalityChildDropDownBoxID, cardinalityChild));
            return result;
        }

        protected Result PopulateCardinalityParentDropDownBox()
        {
            Result result = Result.Success;
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);

            string cardinalityParent = Converter.CastToString(constraint.CardinalityParent);
            result += Page.AddCommand(new CmdSetControlValue(CardinalityParentDropDownBoxID, cardinalityParent));
            return result;
        }

        /// <summary>
        /// The child label uses only the first link's referenced table, written as family.table.
        /// For example, with Fam.Orders referenced in an add dialog, this gives "One 'Fam.Orders'
        /// record must have " and "'parent table' record(s)". With no links, "linked table"
        /// replaces the referenced name.
        /// </summary>
        protected Result SetCardinalityChildLabel()
        {
            Result result = Result.Success;
            IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

            string linkedTableName = null;
			IColumnConstraintLink link;
            if (constraint.ColumnConstraintLinks.Count > 0)
            {
                link = (IColumnConstraintLink) constraint.ColumnConstraintLinks[0];
                linkedTableName = link.ReferencedColumn.Table.ProductFamily.Name +
                    '.' + link.ReferencedColumn.Table.Name;
            }
            else
            {
                linkedTableName = CardinalityDefaultLinkedTableName;
            }
			
            string parentTableName = "";
			// In add mode the parent table name is always the fixed text "parent table". Only edit
			// mode reads the family and name from constraint.Table.
			if (isAddDialog)
				parentTableName = CardinalityDefaultParentTableName;
			else
				parentTableName = constraint.Table.ProductFamily.Name +
                    '.' + constraint.Table.Name;

			string labelStr = CardinalityLabelBeginning + linkedTableName + CardinalityLabelMiddle;
            result += SetControlValue(CardinalityChildLabelID, labelStr);
            labelStr = "'" + parentTableName + "' record(s)";
            result += SetControlValue(CardinalityChildLabelEndID, labelStr);   
            return result;
        }

        /// <summary>
        /// This mirrors the child label with the two tables swapped. With the same example in edit
        /// mode on table Fam.Items, it gives "One 'Fam.Items' record must have " and "'Fam.Orders'
        /// record(s)".
        /// </summary>
        protected Result SetCardinalityParentLabel()
        {
            Result result = Result.Success;
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);

            string linkedTableName = null;
            IColumnConstraintLink link;
            if (constraint.ColumnConstraintLinks.Count > 0)
            {
                link = (IColumnConstraintLink)constraint.ColumnConstraintLinks[0];
                linkedTableName = link.ReferencedColumn.Table.ProductFamily.Name +
                    '.' + link.ReferencedColumn.Table.Name;
            }
            else
            {
                linkedTableName = CardinalityDefaultLinkedTableName;
            }
            string parentTableName = "";
            if (isAddDialog)
                parentTableName = CardinalityDefaultParentTableName;
            else
                parentTableName = constraint.Table.ProductFamily.Name +
                    '.' + constraint.Table.Name;


            string labelStr = CardinalityLabelBeginning + parentTableName + CardinalityLabelMiddle;
            result += SetControlValue(CardinalityParentLabelID, labelStr);
            labelStr = "'" + linkedTableName + "' record(s)";
            result += SetControlValue(CardinalityParentLabelEndID, labelStr);
            return result;
        }

        /// <summary>
        /// This clears the grid's posted state and adds one row per current link, keyed by column
        /// key. It shows the domain name unless the domain key equals NullPrimaryKey, and it adds
        /// the referenced table, the order and the referenced column. Callers refresh the grid
        /// afterwards.
        /// </summary>
        protected Result PopulateColumnConstraintLinkGrid()
        {
			Result result = Result.Success;
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);
			
			GridState grid = (GetControlValue(LinkedColumnsGridID)) as GridState;
			grid.ClearData();

			// make sure that the description is retrieved instead of key
			string rowKey;
			foreach (IColumnConstraintLink columnLink in constraint.ColumnConstraintLinks)
			{
				rowKey = null;

				if ((int) columnLink.Column.Domain.PrimaryKey != NullPrimaryKey)
				{
					rowKey = grid.AddRow(columnLink.Column.PrimaryKey);
					result += grid.SetCellData(rowKey, "ColumnNameColumn", columnLink.Column.Domain.Name);
				}
				else
				{
					rowKey = grid.AddRow ( columnLink.Column.PrimaryKey );
					result += grid.SetCellData ( rowKey , "ColumnNameColumn", columnLink.Column.Name );
				}

				result += grid.SetCellData(rowKey, "ReferencedTableColumn", columnLink.ReferencedColumn.Table.Name);
				result += grid.SetCellData(rowKey, "ColumnOrderColumn", columnLink.ColumnOrder);
				if ((int) columnLink.ReferencedColumn.Domain.PrimaryKey != NullPrimaryKey)
				{
					result += grid.SetCellData(rowKey, "ReferencedColumnColumn", columnLink.ReferencedColumn.Domain.Name);
				}
				else
				{
					result += grid.SetCellData(rowKey, "ReferencedColumnColumn", columnLink.ReferencedColumn.Name);
				}                
			}
			return result;
        }

		/// <summary>
		/// Sets the LatestChangeDate property of the parent table to the current date and time
		/// and updates the database.
		/// Needed by incremental download to update meta data row and set it with latest date and time of
		/// change to the meta data.
		/// </summary>
		protected Result SetTableModified()
		{
			Result result = Result.Success;
			// A separately loaded copy of the table is stamped with the server's current time and
			// updated.
			ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			table.LoadByKey();
			DateTime now = ServerApplication.GetDateNow();
			table.LatestChangeDate = now;

			// Need a try block to prevent "object is read only" errors.
			try
			{
				result += table.Update();
			}
			catch (Exception exception)
			{
				OpenErrorBox(exception);
			}

			return result;
		}

        /// <summary>
        /// If the base validation fails, none of the constraint checks run. Otherwise every check
        /// runs, so several validation messages can be set on one pass, and false is returned if
        /// any check fails.
        /// </summary>
        protected bool ValidatePageControls()
        {
            bool success = true;

            if (base.ValidatePageControls())
            {
                IConstraint constraint = (IConstraint) CompList.GetByID(ConstraintID);

                // The prefix check is case-sensitive and applies only to primary and foreign keys.
                // A unique key name such as "U_ORDERS" needs no prefix here.
                if (constraint.Type == ConstraintType.PrimaryKey &&
                    !constraint.Name.StartsWith(PrimaryKeyPrefix))
                {
                    SetValidationMessage(NameEditBoxID, PrimaryKeyPrefixMissingMessage);
                    success = false;
                }
                else if (constraint.Type == ConstraintType.ForeignKey &&
                    !constraint.Name.StartsWith(ForeignKeyPrefix))
                {
                    SetValidationMessage(NameEditBoxID, ForeignKeyPrefixMissingMessage);
                    success = false;
                }
                if (! Validation.IsValidIdentifier(constraint.CommonID))
                {
                    SetValidationMessage(CommonIDEditBoxID, CommonIDInvalidMessage);
                    success = false;
                }
                if (constraint.Name.Length > ConstraintMaxNameLength)
                {
                    string msg = String.Format(NameTooLongMessage, ConstraintMaxNameLength);
                    SetValidationMessage(NameEditBoxID, msg);
                    success = false;
                }
				// A cascading foreign key is rejected when the first link references the
				// constraint's own table. Only the first link is checked.
				if((constraint.Type == ConstraintType.ForeignKey) && (constraint.DeleteRule == DeleteRule.Cascade))
				{
					if(constraint.ColumnConstraintLinks != null && constraint.ColumnConstraintLinks.Count > 0)
					{
						IColumnConstraintLink link = (IColumnConstraintLink) constraint.ColumnConstraintLinks[0];
						if(link.ReferencedColumn.Table.Key == constraint.Table.Key)
						{
							SetValidationMessage(DeleteRuleDropDownBoxID, CascadeDeleteCantLoopBack);
							success = false;
						}
					}
				}

				
				if(!CheckForDuplicate())
				{
					success = false;
					SetValidationMessage(LinkedColumnsGridID, "Duplicate set of constraints existed.");
				}

				if(!CheckForSameName())
					success = false;

				// At least one link is required. The duplicate check above would otherwise treat
				// two constraints with no links as matching.
				if(constraint.ColumnConstraintLinks.Count == 0)
				{
					success = false;
					SetValidationMessage(LinkedColumnsGridID, "At least One linked column is required.");
				}
            }
            else
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// This reloads the table and switches the visible controls for the current type. Foreign
        /// keys show the cardinality, link and delete rule controls and hide the identity boxes.
        /// Primary keys do the reverse, and any other type hides both groups. In add mode the name
        /// and common ID boxes are reset to defaults built from the table.
        /// </summary>
        protected Result ApplyConstraintTypeSelection()
        {
            Result result = Result.Success;
            IConstraint constraint = (IConstraint)CompList.GetByID(ConstraintID);
            ITable table =
                (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            table.LoadByKey();

            // change the labels
            if (constraint.Type == ConstraintType.ForeignKey)
            {
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelEndID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildDropDownBoxID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelEndID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", true));
				result += Page.AddCommand(new CmdSetControlAttribute(LinkCheckBoxID, "visible", true));
				result += Page.AddCommand(new CmdSetControlAttribute(DeleteRuleDropDownBoxID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentitySeedEditBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentityStepEditBoxID, "Visible", false));
                result += UpdateCardinalityControls();

                // For a table ORDERS with CommonID Ord, the defaults are "FK_ORDERS_" and "Ord??".
                // They are set each time this runs in add mode, so they replace whatever the user
                // typed earlier.
                if (isAddDialog)
                {
                    result += Page.AddCommand(
                    new CmdSetControlValue(NameEditBoxID, ForeignKeyPrefix + table.Name + ForeignKeyDefaultNameSuffix));
                    result += Page.AddCommand(
                        new CmdSetControlValue(CommonIDEditBoxID, table.CommonID + ForeignKeyDefaultCommonIDSuffix));
                }
            }
            else if (constraint.Type == ConstraintType.PrimaryKey)
            {
				result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelEndID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelEndID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", false));
				result += Page.AddCommand(new CmdSetControlAttribute(LinkCheckBoxID, "visible", false));
				result += Page.AddCommand(new CmdSetControlAttribute(DeleteRuleDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentitySeedEditBoxID, "Visible", true));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentityStepEditBoxID, "Visible", true));
				result += PopulateCardinalityChildDropDownBox();
                result += PopulateCardinalityParentDropDownBox();

				// For the same table, the primary key defaults are "PK_ORDERS" and
				// "OrdPrimaryKey". The identity seed and step boxes become visible only in this
				// branch.
				if (isAddDialog)
				{
					result += Page.AddCommand(
						new CmdSetControlValue(NameEditBoxID, PrimaryKeyPrefix + table.Name));
					result += Page.AddCommand(
						new CmdSetControlValue(CommonIDEditBoxID, table.CommonID + PrimaryKeyDefaultCommonIDSuffix));
				}
            }
            else
            {   
				result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildLabelEndID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityChildDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentLabelEndID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(CardinalityParentDropDownBoxID, "Visible", false));
				result += Page.AddCommand(new CmdSetControlAttribute(LinkCheckBoxID, "visible", false));
				result += Page.AddCommand(new CmdSetControlAttribute(DeleteRuleDropDownBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentitySeedEditBoxID, "Visible", false));
                result += Page.AddCommand(new CmdSetControlAttribute(IdentityStepEditBoxID, "Visible", false));
				result += PopulateCardinalityChildDropDownBox();
                result += PopulateCardinalityParentDropDownBox();

                // For the same table, this branch gives "U_ORDERS" and "Ord_??_Unique".
                if (isAddDialog)
                {
                    result += Page.AddCommand(
                        new CmdSetControlValue(NameEditBoxID, UniqueKeyDefaultNamePrefix + table.Name));
                    result += Page.AddCommand(
                        new CmdSetControlValue(CommonIDEditBoxID, table.CommonID + UniqueKeyDefaultCommonIDSuffix));
                }       
            }
            return result;
        }

        /// <summary>
        /// Owner is compared without regard to case. Tables owned by WELRIRIX are read-only unless
        /// the user has the CanEditWelririxTables right.
        /// </summary>
        protected Result ApplyUserPermissions()
        {
            // This reads the table registered by InitView under TableID, not a freshly loaded
            // copy.
            Result result = Result.Success;
            ITable table = (ITable)CompList.GetByID(TableID);

            // if the user's view doesn't allow for editing Welririx product family stuff,
            // disable the edit controls and remove the ok and apply buttons
            if (table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 &&
                !CurrentUser.HasAccess((Int32)Security.ClassAceessRights.CanEditWelririxTables))
            {

				ConstraintAddEditPage page = Page as ConstraintAddEditPage;
                
                // As in InitialLoad, removing item 0 shifts the buttons down, and the button now
                // at index 1 becomes Close.
                page.NavBar.Items.RemoveAt(0);
                page.NavBar[1].PredefinedType = Welririx.UI.Web.Controls.Button.PredefinedButtons.Close;

                // disable the controls
                page.DescriptionEditBoxControl.Enabled = false;
                page.TableEditBoxControl.Enabled = false;
                page.NameEditBoxControl.Enabled = false;
                page.CommonIDEditBoxControl.Enabled = false;
                page.DeleteRuleDropDownBoxControl.Enabled = false;   
                page.LinkCheckBoxControl.Enabled = false;   
                page.ConstraintTypeDropDownBoxControl.Enabled = false;
                page.CardinalityChildDropDownBoxControl.Enabled = false;
                page.CardinalityParentDropDownBoxControl.Enabled = false;
                page.LinkedColumnsControl.Enabled = false;
                page.LinkedColumnsControl.CanDelete = false;
                page.LinkedColumnsControl.CanAdd = false;
            }

            return result;
        }

        /// <summary>
        /// This rebuilds the type-dependent controls, the linked-columns grid and both cardinality
        /// selections, in that order, from the current constraint component.
        /// </summary>
        protected Result RefreshNonBoundItems()
        {
            Result result = Result.Success;

            result += ApplyConstraintTypeSelection();
            result += PopulateColumnConstraintLinkGrid();
            result += PopulateCardinalityParentDropDownBox();
            result += PopulateCardinalityChildDropDownBox();

            return result;
        }

		/// <summary>
		/// This returns false when another constraint on the table has the same number of links and
		/// every link here has a match there with the same order, column and referenced column. For
		/// example, links {1:A→X, 2:B→Y} duplicate another constraint holding those same two links.
		/// If the table fails to load, a message is shown and true is returned.
		/// </summary>
		bool CheckForDuplicate()
		{
			bool constraintAllowed = true;
			Result lookupResult = Result.Success;
			ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			lookupResult = table.LoadByKey();
			if(lookupResult.IsSuccess)
			{
				IConstraint component = (IConstraint) CompList.GetByID(ConstraintID);
				foreach(IConstraint constraint in table.Constraints)
				{
					// Comparing keys skips the constraint being edited. A new constraint's key
					// does not match any constraint already on the table.
					if ((component.ColumnConstraintLinks.Count == constraint.ColumnConstraintLinks.Count) && (component.Key != constraint.Key))
					{
						bool isDuplicate = true;
						foreach(IColumnConstraintLink componentcolumn in component.ColumnConstraintLinks)
						{
							bool foundMatch = false;
							foreach(IColumnConstraintLink collectedColumn in constraint.ColumnConstraintLinks)
							{
								if((componentcolumn.ColumnOrder == collectedColumn.ColumnOrder)
									&& (componentcolumn.Column.Key == collectedColumn.Column.Key)
									&& (componentcolumn.ReferencedColumn.Key == collectedColumn.ReferencedColumn.Key))
									foundMatch = true;
							}
							if(!foundMatch)
							{
								isDuplicate = false;
								break;
							}
						}

						if(isDuplicate)
							constraintAllowed = false;
					}
				}
			}
			else
			{
				OpenMessageBox("Couldn't load table key.");
			}
			return constraintAllowed;
		}

		/// <summary>
		/// This returns false when another constraint on the table has the same name, compared
		/// case-insensitively, or the same common ID, where a blank common ID is never compared. It
		/// sets a message on the matching field. If the table fails to load, a message is shown and
		/// true is returned.
		/// </summary>
		bool CheckForSameName()
		{
			bool constraintAllowed = true;
			Result lookupResult = Result.Success;
			ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			lookupResult = table.LoadByKey();
			bool isDuplicate = false;
			bool isIDDuplicate = false;
			if(lookupResult.IsSuccess)
			{
				IConstraint component = (IConstraint) CompList.GetByID(ConstraintID);
				foreach(IConstraint constraint in table.Constraints)
				{
					if (component.Name.ToUpper() == constraint.Name.ToUpper() && component.Key != constraint.Key)
					{
						constraintAllowed = false;
						isDuplicate = true;
					}
					
					if (component.CommonID.ToUpper() == constraint.CommonID.ToUpper() && component.Key != constraint.Key && component.CommonID.Trim() != "")
					{
						constraintAllowed = false;
						isIDDuplicate = true;
					}

					// The loop stops at the first conflicting constraint. Both messages are set
					// only when that same constraint clashes on name and on common ID.
					if(!constraintAllowed)
						break;
				}
				if(isDuplicate)
					SetValidationMessage(NameEditBoxID, "Duplicate name exists.");
				if(isIDDuplicate)
					SetValidationMessage(CommonIDEditBoxID, "Duplicate commonid exists.");
			}
			else
			{
				OpenMessageBox("Couldn't load table key.");
			}
			return constraintAllowed;
		}
    }
}
