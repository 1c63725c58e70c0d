/*
 * Runs the web dialog that adds or edits one table column, keeping the column, the domain list and
 * any queued check-constraint deletions as named components in CompList between requests. InitView
 * loads or creates the column and opens the page. InitialLoad and SetAccessOnPageControls then
 * fill the SQL type list and decide which controls are enabled or visible, from the domain, the
 * mandatory status, the data type and the user's permissions. Page events (domain, type, name,
 * constraint grid) change the in-memory column. SaveData validates it and either hands over to
 * AddData in add mode or writes the constraint deletions, the column update and the table's change
 * date between BeginTransaction and CommitTransaction, then closes the view. The six fields are
 * written to state and read back on each round trip.
 */
#region Using directives

using System;
using System.Collections;

using Welririx.UI.Web;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Constants;
using Welririx.Core.Data;
using Welririx.Core.Security;

#endregion

namespace Welririx.MetaData
{
	/// <summary>
	/// This applet defines the add/edit dialog for a column.
	/// </summary>
	public class ColumnAddEditApplet : InfoViewerApplet
	{
		#region Constants

		/// <summary>
		/// Class names passed to ServerApplication.NewComponent; each result is cast to the
		/// matching interface before use.
		/// </summary>
		private const string CheckConstraintClass           = "Welririx.MetaData.CheckConstraint";
		private const string CheckConstraintCollectionClass = "Welririx.MetaData.CheckConstraintCollection";
		private const string ColumnClass                    = "Welririx.MetaData.Column";
		private const string ColumnCollectionClass          = "Welririx.MetaData.ColumnCollection";
		private const string TableClass                     = "Welririx.MetaData.Table";

		/// <summary>
		/// Both monikers name the same applet, which receives true as its first argument from
		/// OnNewCheckConstraint and false from OnEditCheckConstraint.
		/// </summary>
		private const string CheckConstraintAddAppletMoniker  = "Welririx.MetaData.ColumnCheckConstraintApplet";
		private const string CheckConstraintEditAppletMoniker = "Welririx.MetaData.ColumnCheckConstraintApplet";

		/// <summary>
		/// Keys for components stored in and fetched from CompList; DeletedCheckConstraintsID is
		/// only registered on the first delete, so SaveData and OnDeleteCheckConstraint treat a
		/// missing entry as nothing queued yet.
		/// </summary>
		private const string ColumnID              = "Column";
		private const string DomainsID             = "Domains";
		private const string DeletedCheckConstraintsID = "DeletedCheckConstraints";
		private const string CheckConstraintsGridID = "CheckConstraintsGrid";

		/// <summary>
		/// Page control IDs used with EnableControl, SetControlValue, SetValidationMessage and the
		/// visibility commands.
		/// </summary>
		private const string CommonIDEditBoxID      = "CommonIDEditBox";
		private const string DataPrecisionEditBoxID = "DataPrecisionEditBox";
		private const string DataPrecisionLabelID = "lbPrecsion";
		private const string DataScaleEditBoxID     = "DataScaleEditBox";
		private const string DefaultValueEditBoxID  = "DefaultValueEditBox";
		private const string DomainDropDownBoxID    = "DomainDropDownBox";
		private const string LengthEditBoxID        = "LengthEditBox";
		private const string NameEditBoxID          = "NameEditBox";
		private const string NullableCheckBoxID     = "NullableCheckBox";
		private const string RequiredCheckBoxID     = "RequiredCheckBox";
		private const string SqlTypeDropDownBoxID   = "SqlTypeDropDownBox";
        private const string DescriptionEditBoxID = "DescriptionEditBox";
        private const string RemarksEditBoxID = "RemarksEditBox";
        private const string ShortTitleEditBoxID = "ShortTitleEditBox";
        private const string LongTitleEditBoxID = "LongTitleEditBox";
        private const string CriteriaSearchOrderEditBoxID = "CriteriaSearchOrderEditBox";
        private const string GridSearchOrderEditBoxID = "GridSearchOrderEditBox";
        private const string DisplayDescriptionEditBoxID = "DisplayDescriptionEditBox";

		private const string AddDialogTitle     = "Add Column";
		private const string EditDialogTitle    = "Edit Column";
		/// <summary>
		/// Display text of the synthetic first entry that InitView adds to the domain list.
		/// </summary>
		private const string NoneDomainText     = "--None--";

		/// <summary>
		/// Format string for the name-length check; {0} receives MetaDataUtils.MaxColumnNameLength.
		/// </summary>
		private const string NameTooLongMessage = "The length of the column name must be no longer than {0} characters";
    private const string RequiredDefaultValue = "A default value is required which exists within the check constraint.";
    private const string ZeroLengthValidationMessage    = "The length needs to be a number bigger than 0";
    private const string InvalidCommonIDMessage     = "The Common ID has to start with a letter or a underscore and the remainder characters can only be underscores, letters and numbers";

    /// <summary>
    /// State-value keys, one per field below; each must appear in SaveStateSettings,
    /// RetrieveStateSettings and CleanUpStateSettings alike.
    /// </summary>
    private const string TableKeySVID           = "TableKey";
		private const string ColumnKeySVID          = "ColumnKey";
		private const string CurrentDomainKeySVID   = "CurrentDomainKey";
        private const string IsDomainSVID           = "IsDomain";
		private const string IsAddDialogSVID        = "IsAddDialog";
        private const string IsMandatoryColumnSVID  = "IsMandatoryColumn";

        /// <summary>
        /// Type given to a new column and to a column whose domain is cleared in
        /// ApplyDomainSettings.
        /// </summary>
        private const SqlDatabaseType DefaultSqlType = SqlDatabaseType.String;

        /// <summary>
        /// A domain or enumeration grouping counts as set only when its key is greater than this
        /// value; every such test here is Key &gt; NullPrimaryKey.
        /// </summary>
        private const int NullPrimaryKey            =  1;
		/// <summary>
		/// Key of the "--None--" domain entry, so currentDomainKey equal to it means no domain;
		/// also the starting value of tableKey and columnKey until InitView or
		/// RetrieveStateSettings sets them.
		/// </summary>
		private const int NoneDomainKey             = -1;     

        /// <summary>
        /// Column names that change which of the type, common ID and length controls stay editable.
        /// </summary>
        private const string CodeColumnName         = "CODE";
        private const string DescriptionColumnName  = "DESCRIPT";

		#endregion

		#region Members and Properties

		/// <summary>
		/// Dialog state that survives between requests only through SaveStateSettings and
		/// RetrieveStateSettings; isDomain and currentDomainKey are recomputed from the column in
		/// InitView, SetAccessOnPageControls and ApplyDomainSettings.
		/// </summary>
		private bool                    isDomain;
		private int                     tableKey        = NoneDomainKey;
		private int                     columnKey       = NoneDomainKey;
		private int                     currentDomainKey= NoneDomainKey;
		private bool                    isAddDialog     = true;
        private bool                    isMandatoryColumn = false;

		#endregion

		#region Constructors

		public ColumnAddEditApplet()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Builds the column component, loaded by key in edit mode and defaulted to nullable and
		/// ready for deployment in add mode. It registers the column and the domain list, derives
		/// the domain state, opens the page at 950 by 636 and starts the info viewer at columnKey.
		/// Failures are summed into the returned Result; they do not stop the sequence.
		/// </summary>
		public Result InitView( bool isAddDialog, int tableKey, int columnKey, bool isMandatoryColumn )
		{
			Result result = Result.Success;

			// Save the details of the call.
			this.isAddDialog        = isAddDialog;
			this.tableKey           = tableKey;
			this.columnKey          = columnKey;
            this.isMandatoryColumn  = isMandatoryColumn;
            
			// Create the column for both adding and editing.
			IColumn column = ( IColumn )ServerApplication.NewComponent( ColumnClass, null, CurrentUser );
            // Set in both modes; AddData later replaces columnKey with the key the insert
            // produced.
            column.PrimaryKey = columnKey;
			if (!isAddDialog)
			{
				// Load an existing column.
				result += column.LoadByKey();
			}
			else
			{
                // Default to nullable in addition mode.
                column.IsNullable = true;
                column.ReadyForDeployment = true;
			}
			AddComponent( column, ColumnID );

			// Load the domains.
			IColumnCollection domains = ( IColumnCollection )ServerApplication.NewComponent( ColumnCollectionClass, null, CurrentUser );
			result += domains.LoadDomains();
			AddComponent( domains, DomainsID );
			
			// Add the None domain to the combo list, then set the collection clean since we didn't load up this column.
			IColumn noneDomain = ( IColumn )ServerApplication.NewComponent( ColumnClass, null, CurrentUser );
			// Using NoneDomainKey means that picking this entry sets currentDomainKey to -1, which
			// ApplyDomainSettings reads as no domain.
			noneDomain.PrimaryKey = NoneDomainKey;
			noneDomain.Name = NoneDomainText;
			domains.Add( noneDomain );
			domains.SetClean();

			// Save the current domain key.
			if ( column.Domain != null && column.Domain.Key > NullPrimaryKey )
			{
				// A missing domain object or a domain key of NullPrimaryKey or less both mean the
				// column has no domain.
				isDomain         = true;
				currentDomainKey = ( int )column.Domain.PrimaryKey;
			}
			else
			{
				isDomain         = false;
				currentDomainKey = NoneDomainKey;
			}
			
			// Open the data view using the ColumnAddEditPage page.
            result += OpenWindow( PagePath + "/ColumnAddEditPage.aspx", 950, 636, default( WindowOptions ) );
			
			// Initialize the info viewer data.
			result += InitInfoViewer( columnKey, ColumnID );

			return result;
		}

		#endregion
		
		#region Protected Properties

		/// <summary>
		/// The same page path that InitView opens.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ColumnAddEditPage.aspx";
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Runs after the base page load and returns at once if that failed. Page must be a
		/// ColumnAddEditPage for the SQL type combo to be filled.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.HasFailed)
			{
				return result;
			}

			ColumnAddEditPage page = Page as ColumnAddEditPage;

			// Load the combo specified.
			string[] list = System.Enum.GetNames( typeof( SqlDatabaseType ));
			foreach ( string sqlDataBaseType in list )
			{
                // Every SqlDatabaseType name except None is offered; None is the value
                // ClearDomainFields assigns and is not selectable.
                if( sqlDataBaseType != SqlDatabaseType.None.ToString() )
                {
				page.SqlTypeDropDownBoxControl.AddItem( new DropDownItem( sqlDataBaseType, sqlDataBaseType, null ));
                }
			}

            // Assigns rather than adds, replacing the successful result of the base load.
            result = SetAccessOnPageControls();

			return result;
		}

        /// <summary>
        /// Recomputes control access for whichever column CompList holds now; it runs from
        /// InitialLoad and again after Next or Previous. The order is mandatory-column locking,
        /// then domain settings (which can re-enable some controls), then type visibility, then
        /// user permissions. Permissions only disable, so running them last means their lock-down
        /// is what remains.
        /// </summary>
        protected Result SetAccessOnPageControls()
        {
            Result result = Result.Success;		
            IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			
            if( isAddDialog )
            {
                // New columns start as String; a later domain selection overwrites this.
                column.SqlType = DefaultSqlType;
            }
            else
            {
                // Mandatory columns keep their type, common ID, required, nullable and domain
                // fixed; length stays editable only when the column is named CODE or its domain is
                // named DESCRIPT.
                if( IsMandatoryColumn( column ) )
                {
			        EnableControl( SqlTypeDropDownBoxID, false );
				    EnableControl( CommonIDEditBoxID,    false );
				    EnableControl( RequiredCheckBoxID,   false );
                    EnableControl( NullableCheckBoxID, false );
                    EnableControl( DomainDropDownBoxID, false );
                    
                    if (column.Name == CodeColumnName || column.Domain.Name == DescriptionColumnName)
                    {
                        EnableControl(LengthEditBoxID, true);                        
                    }
                    else
                    {
                        EnableControl(LengthEditBoxID, false);
                    }
                }
                else
                {
					EnableControl( SqlTypeDropDownBoxID, true );
					EnableControl( CommonIDEditBoxID,    true );
					EnableControl( RequiredCheckBoxID,   true );
                    EnableControl( NullableCheckBoxID, true );
                    EnableControl( DomainDropDownBoxID, true );
                    EnableControl( LengthEditBoxID, true);   
			    }
            }

            // Recomputed here instead of taken from state, because after Next or Previous the
            // column in CompList may not be the one InitView saw.
            if ( column.Domain != null && column.Domain.Key > NullPrimaryKey )
            {
                isDomain = true;
                currentDomainKey = ( int )column.Domain.PrimaryKey;
            }
            else
            {
                isDomain = false;
                currentDomainKey = NoneDomainKey;
            }
            // Dropdown values are domain keys as strings, parsed back by OnDomainSelected.
            // ApplyDomainSettings gets false, so the values already in the column are kept, not
            // blanked.
            result += SetControlValue( DomainDropDownBoxID, currentDomainKey.ToString() );
            result += ApplyDomainSettings ( column, false );
			// The grid is reached either as a live control or through its GridState value, and
			// both get the same flag. Adding is allowed only while there is no constraint: a count
			// of 0 gives CanAdd true, a count of 1 gives false, matching the one-constraint limit
			// in SaveData.
			Grid grid = FindControl< Grid >( CheckConstraintsGridID );
			if ( grid != null )
			{			
				grid.CanAdd = ( column.CheckConstraints.Count <= 0 ? true : false );
			}
			else
			{
				GridState gridState = GetControlValContaining< GridState >( CheckConstraintsGridID );
				if ( gridState != null )
				{
					gridState.CanAdd = ( column.CheckConstraints.Count <= 0 ? true : false );
				}
			}
            result += ApplyDataTypeSelection();
			result += ApplyUserPermissions();
			
			// Get rid of these buttons when in add mode.
			if ( isAddDialog )
			{
				result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnPrev", false ));
				result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnNext", false ));
			}
			else
			{
				// In edit mode the name box is locked, and ApplyDomainSettings only toggles it
				// when isAddDialog is set, so this lock holds; in add mode Prev and Next are
				// hidden.
				EnableControl( NameEditBoxID, false );
			}

            return result;

        }
		/// <summary>
		/// Runs the base defaults, empties the component list, then runs the base defaults again on
		/// the empty list; the clear and the second call happen only if the previous step
		/// succeeded. The column and other components must be registered again before any method
		/// looks them up.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;			
			
			result = base.SetDefaultValues();
			if (result.IsSuccess)
			{
				CompList.Clear();
			}

			if (result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}

			return result;
		} // SetDefaultValues

 

		/// <summary>
		/// Restores the fields only after a successful base retrieval. The casts are unboxing
		/// conversions, so a stored value of another type than the one SaveStateSettings wrote
		/// throws.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			
			if (result.IsSuccess)
			{
				tableKey        = (int)this.GetStateValue(TableKeySVID);
				columnKey       = (int)this.GetStateValue(ColumnKeySVID);
				currentDomainKey= (int)this.GetStateValue(CurrentDomainKeySVID);
				isDomain        = (bool)this.GetStateValue(IsDomainSVID);
				isAddDialog     = (bool)this.GetStateValue(IsAddDialogSVID);
                isMandatoryColumn = (bool)this.GetStateValue(IsMandatoryColumnSVID);
			}
			return result;
		}
		/// <summary>
		/// Writes every field under its key after the base settings; final only reaches the base.
		/// </summary>
		protected override void SaveStateSettings( bool final )
		{
			base.SaveStateSettings(final);
			this.SaveStateValue(TableKeySVID,           tableKey);
			this.SaveStateValue(ColumnKeySVID,          columnKey);
			this.SaveStateValue(CurrentDomainKeySVID,   currentDomainKey);
			this.SaveStateValue(IsDomainSVID,           isDomain);
			this.SaveStateValue(IsAddDialogSVID,        isAddDialog);
            this.SaveStateValue(IsMandatoryColumnSVID, isMandatoryColumn);
		}
		/// <summary>
		/// Clears the same six keys that SaveStateSettings writes.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(TableKeySVID);
			this.ClearStateValue(ColumnKeySVID);
			this.ClearStateValue(CurrentDomainKeySVID);
			this.ClearStateValue(IsDomainSVID);
			this.ClearStateValue(IsAddDialogSVID);
            this.ClearStateValue(IsMandatoryColumnSVID);
		}

		/// <summary>
		/// Appends the given constraint to the column's in-memory collection and writes nothing
		/// itself; it always returns Success.
		/// </summary>
		public Result AddCheckConstraint( ICheckConstraint checkConstraint )
		{
			Result result = Result.Success;

			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			column.CheckConstraints.Add( checkConstraint );

			return result;
		}

		/// <summary>
		/// The checks run in a fixed order. Each failing check puts a message on the page and
		/// returns the still-successful result, so the dialog stays open without an error. The only
		/// exception is the length-reduction check on a mandatory column, which returns an error
		/// Result. In add mode, control passes to AddData after the constraint, date and float
		/// checks.
		/// </summary>
		public Result SaveData()
		{
			Result result = Result.Success;
			
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );

            // More than one check constraint on a column is refused, in line with the CanAdd flag
            // kept on the grid.
            if (column.CheckConstraints.Count > 1)
            {
                SetValidationMessage(CheckConstraintsGridID, "no more than 1 check constraint is allowed.");
                return result;
            }

            // A Date default must contain a '/' and its first part must be at least four
            // characters. For example, "12/05" splits into "12" and "05"; the first part has
            // length 2, so it is rejected. A value with no '/' gives one part and is rejected too.
            // The later parts are not checked.
            if (column.DefaultValue != null && column.DefaultValue.Length > 0 && column.SqlType == SqlDatabaseType.Date)
            {
                string[] values = column.DefaultValue.Split('/');
                if (values.Length > 1)
                {
                    if (values[0].Length < 4)
                    {
                        string sDateFormateError = "The date format needs to be YYYY/MM/DD HH:MM.";
                        LoadLocalString(ref sDateFormateError, "WrongDateFormat");
                        Page.AddCommand(new CmdSetValidationMsg(DefaultValueEditBoxID, sDateFormateError));
                        return result;
                    }
                }
                else
                {
                    string sDateFormateError = "The date format needs to be YYYY/MM/DD HH:MM.";
                    LoadLocalString(ref sDateFormateError, "WrongDateFormat");
                    Page.AddCommand(new CmdSetValidationMsg(DefaultValueEditBoxID, sDateFormateError));
                    return result;
                }
            }

            // For Float with precision equal to scale, the default must contain '.' and lie
            // strictly between 0 and 1: "0.5" passes, "1.0" and "0.0" fail the range, and "5"
            // fails for having no point. Otherwise a non-blank default only has to convert to a
            // double. Any exception on the way, a null default included, gives the "valid decimal"
            // message.
            if (column.SqlType == SqlDatabaseType.Float)
            {
                bool isValidDecimal = true;
                string outMsg = "Default value between 0 and 1 (i.e. 0.5) is requied.";
                try
                {
                    if (column.DataPrecision == column.DataScale)
                    {

                        double decimalVal = Converter.CastToDouble(column.DefaultValue);
                        if (column.DefaultValue.IndexOf(".") != -1)
                        {                            
                            if (decimalVal <= 0 || decimalVal >= 1)
                            {
                                isValidDecimal = false;                                
                            }    
                        }
                        else
                        {
                            outMsg = "Specify a valid decimal value. ";
                            isValidDecimal = false;
                        }

                    }
                    else
                    {
                        if (column.DefaultValue.Trim().Length > 0)
                        {
                            double decimalVal = Converter.CastToDouble(column.DefaultValue);
                        }
                    }
                }
                catch (Exception)
                {
                    isValidDecimal = false;
                    outMsg = "Specify a valid decimal value. ";
                }

                if (!isValidDecimal)
                {                    
                    Page.AddCommand(new CmdSetValidationMsg(DefaultValueEditBoxID, outMsg));
                    return result;
                }
            }

			// Add mode skips the edit-only checks below (nulls switched off, type change,
			// shortening); AddData runs ValidatePageControls itself.
			if ( isAddDialog )
			{
				result = AddData();
				return result;
			}
			
			// Validate the page all again.
			if ( ValidatePageControls() == false )
			{
				// ValidatePageControls has already set its messages, so returning success just
				// keeps the dialog open.
				return Result.Success;
			}

			// Check to see if the null value has changed to determine if we need to check if there is at least one constraint for this column
			// (default value will be validated outside of this function to contain one of the constraints' values)
			if ( (( Component )column).IsDataChanged("IsNullable") && column.IsNullable == false )
			{
				if (column.DefaultValue == null || column.DefaultValue.Length == 0)
				{
					string outMsg = "You cannot uncheck 'Database accepts nulls' without having a default value.";
					LoadLocalString( ref outMsg, "NeedDefaultValue" );
					Page.AddCommand( new CmdSetValidationMsg( DefaultValueEditBoxID, outMsg ));
					return result;
				}
			}

            // Length as originally loaded, used below to refuse shortening.
            int originalLength = Converter.CastToInt((( Component )column).GetOriginalDataValue("Length"));
            
            // Type-change rules apply only without a domain; with a domain, ApplyDomainSettings
            // copies the type from it and locks the dropdown.
            if (column.Domain == null || column.Domain.Key <= NullPrimaryKey)
            {
                //get the original sql data type so to compare with that of current one
                string origSqltype = (string)(( Component )column).GetOriginalDataValue("SqlType");
                // The original SqlType comes back as a string; the numeric code of its first
                // character is used as the enum value and turned into a name, and the comparison
                // below is done by name.
                string sqlDatabaseType = Enum.GetName(column.SqlType.GetType(), (int)origSqltype[0]);

                if (!column.SqlType.ToString().Equals(sqlDatabaseType))
                {
                    //Check for types that are not supposed to be changed
                    if (SqlDatabaseType.LVarChar.ToString().Equals(sqlDatabaseType) ||
                       SqlDatabaseType.XLVarChar.ToString().Equals(sqlDatabaseType))
                    {
                        // A column that was LVarChar or XLVarChar may not change type at all.
                        string sCannotChangeLVarChar = "You cannot change the type of this type of column.";
                        LoadLocalString(ref sCannotChangeLVarChar, "CannotChangeLVarChars"); ;
                        Page.AddCommand(new CmdSetValidationMsg(SqlTypeDropDownBoxID, sCannotChangeLVarChar));
                        return result;
                    }
                    //Check for types that are not supposed to be changed
                    else if (SqlDatabaseType.Serial.ToString().Equals(sqlDatabaseType) && column.SqlType == SqlDatabaseType.LVarChar ||
                       !SqlDatabaseType.String.ToString().Equals(sqlDatabaseType) && column.SqlType == SqlDatabaseType.LVarChar ||
                       SqlDatabaseType.LVarChar.ToString().Equals(sqlDatabaseType) && column.SqlType == SqlDatabaseType.String ||
                       (column.SqlType.Equals(SqlDatabaseType.Blob) || column.SqlType.Equals(SqlDatabaseType.Char) ||
                       column.SqlType.Equals(SqlDatabaseType.Clob) || column.SqlType.Equals(SqlDatabaseType.Number) ||
                       column.SqlType.Equals(SqlDatabaseType.Serial)) && SqlDatabaseType.Date.ToString().Equals(sqlDatabaseType))
                    {
                        
                        // The other refused changes are to LVarChar from any type but String, and
                        // from Date to Blob, Char, Clob, Number or Serial; because && binds
                        // tighter than ||, each paired condition is one rule.
                        string sCannotChangeLVarChar = "You cannot change the type of this type of column to the type you specified.";
                        LoadLocalString(ref sCannotChangeLVarChar, "CannotChangeTheseTypes"); ;
                        Page.AddCommand(new CmdSetValidationMsg(SqlTypeDropDownBoxID, sCannotChangeLVarChar));
                        
                        return result;
                    }
                }
            }

            // A String or LVarChar column may not get shorter. For example, with a loaded length
            // of 50, entering 40 is refused and 60 passes. For a mandatory column the refusal is
            // an error Result; otherwise it is a message on the type dropdown.
            if (column.SqlType == SqlDatabaseType.LVarChar || column.SqlType == SqlDatabaseType.String)
            {
                if (column.Length < originalLength)
                {
                    string sCannotShortenLengthMessage = "You cannot reduce the length of a column.";
                    LoadLocalString(ref sCannotShortenLengthMessage, "CannotShortenColumn");
                    if (isMandatoryColumn)
                    {
                        result = new Result(0L, ResultSeverity.Error, sCannotShortenLengthMessage);
                    }
                    else
                    {
                        Page.AddCommand(new CmdSetValidationMsg(SqlTypeDropDownBoxID, sCannotShortenLengthMessage));
                    }
                    return result;
                }
            }
			
			if ( result.IsSuccess )
			{
				// Clear out the domain fields.
				if ( isDomain )
				{
					// For a domain column the domain-supplied fields are blanked before writing:
					// name, common ID, type None, length 0, default and required.
					result += ClearDomainFields( column );
				}

				column.ProcessCollectionsRecursively = true;
				result += column.BeginTransaction();
				// Make the column name upper case and save to the database.
				column.Name = column.Name.ToUpper();
				try
				{
                    // Constraints queued by OnDeleteCheckConstraint are deleted before the column
                    // update, and their results join result, so any failure other than
                    // no-data-found stops the commit.
                    ICheckConstraintCollection deletedCheckConstraints =
                        ( ICheckConstraintCollection )CompList.GetByID( DeletedCheckConstraintsID );
                    if( deletedCheckConstraints != null )
                    {
					    foreach ( ICheckConstraint checkConstraint in deletedCheckConstraints )
					    {
						    // A constraint added and removed again in this dialog has no row, so
						    // its delete finds nothing and is no failure.
						    Result deleteResult = checkConstraint.Delete();
						    if ( !deleteResult.IsNoDataFound )
							    result += deleteResult;
					    }
                    }
					// Commit is attempted only once the deletes and the update succeed, with the
					// table's change date written just before it; otherwise the transaction is
					// rolled back.
					result += column.Update();
					if (result.IsSuccess)
					{
						result += SetTableModified();
						result += column.CommitTransaction();
					}
					else
					{
						result += column.RollBackTransaction();
					}
				}
				catch ( Exception e )
				{
					// An exception rolls back, shows the error box and adds an error Result with
					// an empty message, so CloseView is skipped and the dialog stays open.
					result += column.RollBackTransaction();
					OpenErrorBox( e );
					result += new Result( 0L, ResultSeverity.Error, string.Empty );
				}
			}

			if ( result.IsSuccess )
			{
				// The view closes only on full success, passing columnKey.
				result += CloseView( columnKey );
			}

			return result;
		}

		/// <summary>
		/// Insert path, reached from SaveData in add mode after the shared checks. It loads the
		/// parent table by tableKey, attaches it to the column and adds the column inside a
		/// transaction. On commit, columnKey takes the new primary key, so CloseView receives the
		/// new column's key and SaveStateSettings stores it.
		/// </summary>
		public Result AddData()
		{
			Result result = Result.Success;

			// Validate the page all again.
			if ( ValidatePageControls() == false )
			{
				return Result.Success;
			}

			// Add the column to the table
			ITable table = ( ITable )ServerApplication.NewComponent( TableClass, null, CurrentUser );	
			table.PrimaryKey = tableKey;
            table.LoadByKey();
			
			// Create a new column for the domain.
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			column.Table = table;
			// The same blanking of domain-supplied fields as in SaveData.
			if ( isDomain )
			{
				result += ClearDomainFields( column );
			}

			// Make name to upper case since that's how it's stored in oracle
			column.Name = column.Name.ToUpper();
			column.ProcessCollectionsRecursively = true;
			result += column.BeginTransaction();
			try
			{
				result += column.Add();
				if (result.IsSuccess)
				{
					result += SetTableModified();
					result += column.CommitTransaction();
					// Read only after a successful commit; on rollback columnKey keeps its
					// previous value.
					columnKey = ( int )column.PrimaryKey;
				}
				else
				{
					result += column.RollBackTransaction();
				}
			}
			catch ( Exception e )
			{
				result += column.RollBackTransaction();
				OpenErrorBox( e );
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}

			if ( result.IsSuccess )
			{
				result += CloseView( columnKey );
			}
			return result;
		}
		
		/// <summary>
		/// Binds a new constraint to the column and opens the constraint applet with true and that
		/// constraint, with OnCheckConstraintAddDialogClose as its close handler. If the column
		/// already has a constraint, only a message is shown. The constraint is not added to the
		/// column here.
		/// </summary>
		public Result OnNewCheckConstraint()
		{
			Result result = Result.Success;
			
			// Create a new check constraint.
			ICheckConstraint checkConstraint = ( ICheckConstraint )ServerApplication.NewComponent( CheckConstraintClass, null, CurrentUser );
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
            checkConstraint.Column = column;
            if (column.CheckConstraints.Count >= 1)
            {
                SetValidationMessage(CheckConstraintsGridID, "Check constraint already added");
            }
            else
            {
                result += CallChildApplet(CheckConstraintAddAppletMoniker,
                    new EventDelegate(OnCheckConstraintAddDialogClose), new object[] { true, checkConstraint });
            }
			return result;
		}

		/// <summary>
		/// Finds the constraint with the grid's key in the column's collection and opens the
		/// constraint applet with false and that constraint; OnCheckConstraintEditDialogClose
		/// redraws the grid afterwards.
		/// </summary>
		public Result OnEditCheckConstraint( object checkConstraintKey )
		{
			Result result = Result.Success;
          
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			IComponent oldCheckConstraint = null;
			column.CheckConstraints.FindByKey( checkConstraintKey, ref oldCheckConstraint );
			ICheckConstraint checkConstraintToEdit = ( ICheckConstraint )oldCheckConstraint;
			result += CallChildApplet(CheckConstraintEditAppletMoniker,
				new EventDelegate( OnCheckConstraintEditDialogClose ), new object[] { false, checkConstraintToEdit });
			return result;
		}

		/// <summary>
		/// Moves each constraint the grid reports as deleted out of the column's collection and
		/// into the DeletedCheckConstraints collection, creating and registering that collection on
		/// first use. Nothing is deleted from the database here; SaveData deletes the queued
		/// constraints before its update. CanAdd is then reset from the remaining count and the
		/// grid is redrawn.
		/// </summary>
		public Result OnDeleteCheckConstraint()
		{
			Result result = Result.Success;

			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
            ICheckConstraintCollection deletedCheckConstraints = (ICheckConstraintCollection)CompList.GetByID(DeletedCheckConstraintsID);
            if (deletedCheckConstraints == null)
            {
                deletedCheckConstraints = (ICheckConstraintCollection)ServerApplication.NewComponent(CheckConstraintCollectionClass, null, CurrentUser);
                AddComponent(deletedCheckConstraints, DeletedCheckConstraintsID);
            }
			GridState grid = GetControlValue( CheckConstraintsGridID ) as GridState;
			ArrayList deletedKeys = grid.DeletedKeys;
			// Each entry of DeletedKeys is unboxed to int, so the grid must store the keys as
			// ints.
			foreach ( int key in deletedKeys )
			{
				IComponent oldConstraint = null;
				result += column.CheckConstraints.FindByKey( key, ref oldConstraint );
				ICheckConstraint oldCheckConstraint = ( ICheckConstraint )oldConstraint;				
				result += column.CheckConstraints.RemoveByKey( key );
				result += deletedCheckConstraints.Add( oldCheckConstraint );
			}

            if (column.CheckConstraints.Count > 0)
            {
                grid.CanAdd = false;
            }
            else
            {
                grid.CanAdd = true;
            }
			
			// Update the table display.
			grid.Refresh(true);

			return result;
		}

        /// <summary>
        /// Ignores args; it recomputes CanAdd from the column's current constraint count and
        /// redraws the grid, and does nothing when no grid state is found.
        /// </summary>
        public Result OnCheckConstraintAddDialogClose(params Object[] args)
        {
            Result result = Result.Success;

            GridState grid = GetControlValue(CheckConstraintsGridID) as GridState;

            if (grid != null)
            {
                IColumn column = (IColumn)CompList.GetByID(ColumnID);
                column.CheckConstraints.AutoPage = false;

                if (column != null)
                {
                    if (column.CheckConstraints.Count > 0)
                    {
                        grid.CanAdd = false;
                    }
                    else
                    {
                        grid.CanAdd = true;
                    }
                }

                // Update the table display.
                grid.Refresh(true);
            }

            return result;
        }

		/// <summary>
		/// The same CanAdd recomputation and redraw as the add handler, run when the edit applet
		/// closes.
		/// </summary>
		public Result OnCheckConstraintEditDialogClose( params Object [] args )
		{
			Result result = Result.Success;

            GridState grid = GetControlValue(CheckConstraintsGridID) as GridState;
			IColumn column = (IColumn)CompList.GetByID(ColumnID);
            column.CheckConstraints.AutoPage = false;

			if ( column != null )
			{
				if ( column.CheckConstraints.Count > 0 )
				{    
					grid.CanAdd = false;
				}
				else
				{
					grid.CanAdd = true;
				}
			}

			// Update the table display.
			grid.Refresh(true);

			return result;
		}

		/// <summary>
		/// Parses the selected value (a domain key string, -1 for none) into currentDomainKey and
		/// applies it with clear set, so choosing "--None--" blanks the copied fields and resets
		/// the type to String. Permissions are reapplied afterwards because ApplyDomainSettings
		/// re-enables controls that a locked table must keep disabled. Int32.Parse throws on a
		/// non-numeric value.
		/// </summary>
		public Result OnDomainSelected()
		{
			Result result = Result.Success;

			currentDomainKey = Int32.Parse( ( string )GetControlValue( DomainDropDownBoxID ));
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			result += ApplyDomainSettings ( column, true );
			result += ApplyUserPermissions();
			
			return result;
		}

        /// <summary>
        /// Only updates which type-dependent fields are visible; it validates nothing.
        /// </summary>
        public Result OnSqlTypeSelected()
        {
            Result result = Result.Success;
            result +=ApplyDataTypeSelection();
            return result;
        }

		/// <summary>
		/// Keeps the in-memory name in upper case; SaveData and AddData upper-case it again before
		/// writing.
		/// </summary>
		public Result OnNameChanged()
		{
			Result result = Result.Success;

			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			column.Name = column.Name.ToUpper();
			
			return result;
		}

		#endregion
        
        #region Overriden button overrides


        /// <summary>
        /// After the base moves the info viewer to the next record, control access is recomputed
        /// for the column now shown; the previous-record override below does the same.
        /// </summary>
        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            Result result = base.InfoNextButtonClicked(val, windowClosed);
            result += SetAccessOnPageControls();

            return result;
        }

        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = base.InfoPreviousButtonClicked(val, windowClosed);
            result += SetAccessOnPageControls();

            return result;
        }

        #endregion

		#region Private Methods

		/// <summary>
		/// Deletes one stored constraint by key in its own transaction. It loads the constraint
		/// first and stops if that fails, then marks the table modified and deletes, committing
		/// only if both succeed. An exception rolls back and shows the error box.
		/// </summary>
		protected Result DeleteCheckConstraint( int primaryKey )
		{
			Result result = Result.Success;

			ICheckConstraint checkConstraint = ( ICheckConstraint )ServerApplication.NewComponent( CheckConstraintClass, null, CurrentUser );
			checkConstraint.PrimaryKey = primaryKey;

			// Load the constraint to be deleted.
			result += checkConstraint.LoadByKey();
			if ( result.HasFailed )
			{
				return result;
			}

			result += checkConstraint.BeginTransaction();
			try
			{
				result += SetTableModified();
				result += checkConstraint.Delete();
				if (result.IsSuccess)
				{
					result += checkConstraint.CommitTransaction();
				}
				else
				{
					result += checkConstraint.RollBackTransaction();
				}
			}
			catch ( Exception e )
			{
				result += checkConstraint.RollBackTransaction();
				OpenErrorBox( e );
			}

			return result;
		}

		/// <summary>
		/// Sets isDomain from currentDomainKey. It then either copies the domain's settings into
		/// the column and locks those fields, or unlocks them. With clear true and no domain, the
		/// column loses its domain and copied values and gets the default type. With clear false,
		/// as SetAccessOnPageControls calls it, the existing values stay.
		/// </summary>
		protected Result ApplyDomainSettings( IColumn column, bool clear )
		{
			Result result = Result.Success;

			int newValue = currentDomainKey;
			isDomain = ( newValue != NoneDomainKey );
			if ( isDomain )
			{
				// Get the details of the domain
				IColumn domain = ( IColumn )ServerApplication.NewComponent( ColumnClass, null, CurrentUser );
				domain.PrimaryKey = newValue;
				domain.LoadByKey();
				
				// Load the domain settings into the column and disable them for editing.
				column.Domain       = domain;
				// These six values come from the domain and overwrite whatever the user had
				// entered.
				column.Name         = domain.Name;
				column.CommonID     = domain.CommonID;
				column.SqlType      = domain.SqlType;
				column.Length       = domain.Length;
				column.DefaultValue = domain.DefaultValue;
				column.IsRequired   = domain.IsRequired;
                // The name box is touched only in add mode; in edit mode SetAccessOnPageControls
                // keeps it locked.
                if (isAddDialog)
                {
                    result += EnableControl(NameEditBoxID, false );
                }
                result += EnableControl( SqlTypeDropDownBoxID, false );
				result += EnableControl( CommonIDEditBoxID,    false );

                // Length stays editable for a mandatory column and for one whose name, now copied
                // from the domain, is DESCRIPT; IsMandatoryColumn reads the Domain set just above.
                if (!IsMandatoryColumn(column) && column.Name.Trim() != DescriptionColumnName)
                {
                    result += EnableControl(LengthEditBoxID, false);
                }
				result += EnableControl( DefaultValueEditBoxID, false );
			}
			else
			{
				// Load default values into the edit boxes.
				if ( clear )
				{
					// Clearing drops the domain link and blanks the copied fields, which sets the
					// type to None, and then replaces None with the default String.
					column.Domain = null;
					ClearDomainFields( column );
                    column.SqlType = DefaultSqlType;
				}
                if (isAddDialog)
                {
                    result += EnableControl(NameEditBoxID, true);
                }
                // Type and common ID are re-enabled only for a non-mandatory column not named
                // CODE; otherwise they keep their earlier state.
                if (!IsMandatoryColumn(column) && column.Name.Trim() != CodeColumnName)
                {
                    result += EnableControl(SqlTypeDropDownBoxID, true);
                    result += EnableControl(CommonIDEditBoxID, true);
                }
                result += EnableControl(LengthEditBoxID, true);
                result += EnableControl( DefaultValueEditBoxID, true );
			}

			return result;
		}

		/// <summary>
		/// Blanks the fields a domain supplies and always returns Success; Domain itself is left as
		/// it is.
		/// </summary>
		protected Result ClearDomainFields( IColumn column )
		{
			Result result = Result.Success;

			column.Name         = "";
			column.CommonID     = "";
			column.SqlType      = SqlDatabaseType.None;
			column.Length       = ( short )0;
			column.DefaultValue = "";
			column.IsRequired   = false;

			return result;
		}
		
		/// <summary>
		/// Loads the parent table by tableKey, sets LatestChangeDate to the server's current time
		/// and updates it; an exception shows the error box and becomes an error Result. SaveData,
		/// AddData and DeleteCheckConstraint call it before their commit.
		/// </summary>
		protected Result SetTableModified()
		{
			Result result = Result.Success;

			ITable table = ( ITable )ServerApplication.NewComponent( TableClass, null, CurrentUser );	
			table.PrimaryKey = tableKey;
			table.LoadByKey();

			// Set the date.
			DateTime now = ServerApplication.GetDateNow();
			table.LatestChangeDate = now;

			// Done.
			try
			{
				result += table.Update();
			}
			catch ( Exception e )
			{
				OpenErrorBox( e );
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}

			return result;
		}

		/// <summary>
		/// Visibility follows column.SqlType: Float shows scale, precision and the precision label,
		/// and only String shows length. For example, Number hides all four, and Float shows the
		/// three float controls but hides length.
		/// </summary>
		protected Result ApplyDataTypeSelection()
		{
			Result result = Result.Success;

			// Get the type of column selected.
			IColumn column = ( IColumn )CompList.GetByID( ColumnID );
			SqlDatabaseType sqlType = column.SqlType;

			// For float datatypes need the 'field display' to know that extra field drop down boxes.
			if (sqlType == SqlDatabaseType.Float)
			{
				result += Page.AddCommand( new CmdSetControlAttribute( DataScaleEditBoxID, "Visible", true ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionEditBoxID, "Visible", true ));
                result += Page.AddCommand(new CmdSetControlAttribute(DataPrecisionLabelID, "Visible", true));
			}
			else
			{
				result += Page.AddCommand( new CmdSetControlAttribute( DataScaleEditBoxID, "Visible", false ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionEditBoxID, "Visible", false ));
                result += Page.AddCommand(new CmdSetControlAttribute(DataPrecisionLabelID, "Visible", false));
			}
			
			// Show the length field only for the string data type.
			if (sqlType != SqlDatabaseType.String )
			{
				result += Page.AddCommand( new CmdSetControlAttribute( LengthEditBoxID, "Visible", false ));
			}
			else
			{
				result += Page.AddCommand( new CmdSetControlAttribute( LengthEditBoxID, "Visible", true ));
			}
			
			return result;
		}
		/// <summary>
		/// Hides the base method; the base page check runs first, and the column checks run only if
		/// it passes. Every column check runs even after an earlier one fails, so several messages
		/// can appear together.
		/// </summary>
		protected bool ValidatePageControls()
		{
			bool     isValid  = true;

			// First validate the whole page client side & identify any invalid fields with the message.
			if ( base.ValidatePageControls() )
			{
				IColumn column = ( IColumn )CompList.GetByID( ColumnID );

				// Check for valid name.
				if ( column.Name.Length > MetaDataUtils.MaxColumnNameLength )
				{
					string toMsg  = String.Format( NameTooLongMessage, MetaDataUtils.MaxColumnNameLength );
					SetValidationMessage( NameEditBoxID, toMsg );
					isValid  = false;
				}

				// Check for valid common id.
				if ( Validation.IsValidIdentifier( column.CommonID ) == false )
				{
					SetValidationMessage( CommonIDEditBoxID, InvalidCommonIDMessage);
					isValid  = false;
				}

                SqlDatabaseType sqlType = column.SqlType;

                // Only String needs a positive length; for other types the length box is hidden by
                // ApplyDataTypeSelection.
                if (sqlType == SqlDatabaseType.String && column.Length <= 0)
                {
                    SetValidationMessage(LengthEditBoxID, ZeroLengthValidationMessage);
                    isValid = false;
                }

                // For a non-nullable column whose first constraint has an enumeration grouping,
                // the default must be non-blank and equal one of the grouping's item values; only
                // constraint [0] is checked. For example, with items "A" and "B", a default of "A"
                // passes, while "C" or a blank default fails with RequiredDefaultValue.
                if (!column.IsNullable && column.CheckConstraints != null && column.CheckConstraints.Count > 0)
				{
                    IEnumerationGrouping enumGroup = (( ICheckConstraint )column.CheckConstraints[0]).EnumerationGrouping;
                    if (enumGroup != null && enumGroup.Key > NullPrimaryKey)
                    {
                        if (column.DefaultValue.Trim().Length == 0)
                        {
                            SetValidationMessage(DefaultValueEditBoxID, RequiredDefaultValue);
                            isValid = false;
                        }
                        else
                        {
                            bool found = false;

                            foreach (IEnumerationItem item in enumGroup.EnumerationItems)
                            {
                                if (item.EnumItemVal.CompareTo(column.DefaultValue) == 0)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                SetValidationMessage(DefaultValueEditBoxID, RequiredDefaultValue);
                                isValid = false;
                            }
                        }
                    }
				}
				
				
			}
			else
			{
				isValid = false;
			}
			
			return isValid;
		}


		
		/// <summary>
		/// Hides Close by default, then limits users without the development permission from
		/// TableEditorApplet. Such users lose the deployment checkbox. If the table's product
		/// family owner, in upper case, equals the fixed owner string, the dialog also becomes
		/// read-only: Save and Cancel are hidden, Close is shown, the editable controls are
		/// disabled, and the grid can neither add nor delete.
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			
			result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnClose", false ));

			// Get the table.
			ITable tableToEdit = ( ITable )ServerApplication.NewComponent( TableClass, null, CurrentUser );
            tableToEdit.PrimaryKey = tableKey;
			tableToEdit.LoadByKey();
			
			// If the user doesn't have the 'Update Table' capability, then lock it down.
			if ( CurrentUser.HasAccess( TableEditorApplet.WelririxDevelopmentPermissionID ) == false )
			{
				// Also hide off the deployment button.
				CheckBox sqlGen = ( CheckBox )FindControl( "DeploymentCheckBox" );
				if ( sqlGen != null )
				{
					sqlGen.Visible = false;
				}

				// Only when the table is owned by Welririx.
				if ( tableToEdit.ProductFamily.Owner.ToUpper().CompareTo( "WELRIRIX" ) == 0 )
				{
					result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnSave", false ));
					result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnCancel", false ));
					result += Page.AddCommand( new CmdSetInternalButtonVisible( "btnClose", true ));
					
					EnableControl( NameEditBoxID,              false );
					EnableControl( SqlTypeDropDownBoxID,	     false );
					EnableControl( CommonIDEditBoxID,		   false );
					EnableControl( LengthEditBoxID,			   false );
					EnableControl( DefaultValueEditBoxID,	     false );
					EnableControl( DescriptionEditBoxID,	     false );
					EnableControl( RemarksEditBoxID,			 false );
					EnableControl( RequiredCheckBoxID,		     false );
                    EnableControl( DomainDropDownBoxID, false );
                    EnableControl( ShortTitleEditBoxID, false );
                    EnableControl( LongTitleEditBoxID, false );
                    EnableControl( DisplayDescriptionEditBoxID, false );
                    EnableControl( CriteriaSearchOrderEditBoxID, false );
                    EnableControl( GridSearchOrderEditBoxID, false );
                    EnableControl( NullableCheckBoxID, false );

                    // As in SetAccessOnPageControls, the grid is set either as a live control or
                    // through its GridState.
                    Grid grid = FindControl< Grid >( CheckConstraintsGridID );
                    if ( grid != null )
                    {
                        grid.CanAdd = false;
                        grid.CanDelete = false;
                    }
                    else
                    {
                        GridState gridState = GetControlValContaining< GridState >( CheckConstraintsGridID );
                        if ( gridState != null )
                        {
                            gridState.CanAdd = false;
                            gridState.CanDelete = false;
                        }
                    }
				}
			}

			return result;
		}

        /// <summary>
        /// Decides by name whether a column is one of its table type's mandatory columns; a column
        /// with a domain key above NullPrimaryKey is judged by the domain's name. Names must match
        /// exactly one entry in the ColumnsApplet list for code, standard or link tables. It reads
        /// col.Domain.Key and col.Table.Type, so both must be set before the call.
        /// </summary>
        private bool IsMandatoryColumn(IColumn col)
        {
            bool isMandatory = false;
            string colName = (col.Domain.Key > NullPrimaryKey) ? col.Domain.Name : col.Name;

            // Only code, standard and link tables have mandatory columns. Every other
            // table type returns false.
            switch (col.Table.Type)
            {
                case TableType.CodeTable:
                    if (Array.IndexOf<string>(ColumnsApplet.MandatoryCodeTableColumnNames, colName) >= 0)
                    {
                        isMandatory = true;
                    }
                    break;
                case TableType.StandardTable:
                    if (Array.IndexOf<string>(ColumnsApplet.MandatoryTableColumnNames, colName) >= 0)
                    {
                        isMandatory = true;
                    }
                    break;
                case TableType.LinkTable:
                    if (Array.IndexOf<string>(ColumnsApplet.MandatoryLinkTableColumnNames, colName) >= 0)
                    {
                        isMandatory = true;
                    }
                    break;
                default:
                    break;
            }

            return isMandatory;
        }

		#endregion

	} // ColumnAddEditApplet
} // Welririx.MetaData
