/*
 * Drives a modal dialog that adds or edits a domain, which is held as an IColumn component, and
 * manages the domain's check constraints. InitView creates the column, loads it when editing,
 * registers it in CompList under the Domain ID and opens the page; every later handler fetches
 * that same component back from CompList. The add/edit flag and the domain key survive round trips
 * through sticky state values that are saved and restored around each request. Saving validates
 * the fields and writes inside a transaction; when editing, it also stamps the tables that use the
 * domain as changed, then closes the dialog with the domain key. Check constraints are added and
 * edited through a child applet, whose close callbacks reload or update the data and refresh the
 * grid.
 */
using System;
using System.Collections;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	public class DomainAddEditApplet : ChildVisualApplet
	{
		/// <summary>
		/// Class names passed to ServerApplication.NewComponent to create business components for
		/// the current user.
		/// </summary>
		private const string CheckConstraintClass = "Welririx.MetaData.CheckConstraint";
		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnCollectionClass = "Welririx.MetaData.ColumnCollection";
		private const string TableCollectionClass = "Welririx.MetaData.TableCollection";
		
		/// <summary>
		/// Child applet monikers for CallChildApplet; the add and edit paths name the same applet
		/// and differ only in the bool flag and the callback passed.
		/// </summary>
		private const string CheckConstraintAddAppletMoniker = "Welririx.MetaData.ColumnCheckConstraintApplet";
		private const string CheckConstraintEditAppletMoniker = "Welririx.MetaData.ColumnCheckConstraintApplet";

		/// <summary>
		/// Key under which the domain column is stored in CompList; InitView adds it and every
		/// other method looks it up by this ID, so it must be registered before any handler runs.
		/// </summary>
		private const string DomainID = "Domain";

		// Control Constants
		private const string CheckConstraintsGridID = "CheckConstraintsGrid";
		private const string CommonIDEditBoxID = "CommonIDEditBox";
		private const string DataPrecisionEditBoxID = "DataPrecisionEditBox";
		private const string DataScaleEditBoxID = "DataScaleEditBox";
		/// <summary>
		/// Matches the lbPrecsion label field on DomainAddEditPage, so ApplyDataTypeSelection can
		/// hide it together with the precision and scale boxes.
		/// </summary>
		private const string DataPrecisionLabelID = "lbPrecsion";
		private const string DefaultValueEditBoxID = "DefaultValueEditBox";
		private const string LengthEditBoxID = "LengthEditBox";
		private const string NameEditBoxID = "NameEditBox";
		private const string SqlTypeDropDownBoxID = "SqlTypeDropDownBox";

		// Misc Constants
		private const string CommonIDInvalidMessage = "Needs to start with an underscore or a letter and only contain letters, numbers and underscores.";
		private const string ZeroLengthValidationMessage = "The length needs to be a number bigger than 0";
		private const string AddDialogTitle = "Add Domain";
		private const string EditDialogTitle = "Edit Domain";
		
		//Sticky Value ID Constants
		private const string DomainKeySVID = "DomainKey";
		/// <summary>
		/// Sticky value keys; the first two carry the fields below between requests, and the third
		/// carries the check constraint being edited until its child dialog closes.
		/// </summary>
		private const string IsAddDialogSVID = "IsAddDialog";
		private const string CheckConstraintKeySVID = "CheckConstraintKey";

		/// <summary>
		/// Type given to a new domain in InitialLoad, which also makes the length box visible on
		/// first display.
		/// </summary>
		private const SqlDatabaseType DefaultSqlType = SqlDatabaseType.String;
		private const int NullPrimaryKey = 1;

		/// <summary>
		/// Restored from state on each request; -1 until InitView or AddData sets a key.
		/// </summary>
		private int domainKey = -1;
		private bool isAddDialog = true;

		/// <summary>
		/// Constructor for the DomainAddEditApplet class.
		/// </summary>
		public DomainAddEditApplet()
		{
		}

		/// <summary>
		/// Entry point for the parent: it stores the mode and key, builds the column component and
		/// opens DomainAddEditPage as a 900 by 836 modal window titled for the mode. In add mode
		/// the key is still assigned to the new component, but nothing is loaded.
		/// </summary>
		public Result InitView( bool isAddDialog, int domainKey )
		{
			Result result = Result.Success;
			this.isAddDialog = isAddDialog;
			this.domainKey = domainKey;

			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(ColumnClass, null, this.CurrentUser );
			domainColumn.PrimaryKey = domainKey;

			if( !isAddDialog )
			{
				// Only edit mode reads from the database; a failed load is added into the result
				// rather than stopping, so the window still opens.
				result += domainColumn.LoadByKey();
			}
			
			// Must happen before OpenModalWindow, because InitialLoad and every rule method
			// retrieve the column by DomainID.
			AddComponent( domainColumn, DomainID );

			string title = null;
			if( isAddDialog ) 
			{
				title = AddDialogTitle;
			} 
			else
			{
				title = EditDialogTitle;
			}

			result += OpenModalWindow( this.PageUrl, 900, 836, title );

			return result;
		}

		#region IApplet Members

		/// <summary>
		/// A method that should be overridden by Applets that need to specify the URL for the
		/// web page containing controls used for the applet-page communication.
		/// </summary>
		/// <value>Specifies the URL for the web page.</value>
		///
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/DomainAddEditPage.aspx";
			}
		}

		/// <summary>
		/// Runs on the page's first load after InitView and returns early if the base load fails.
		/// The type is set before ApplyDataTypeSelection because that method reads SqlType to
		/// decide which fields are visible.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();

			if( result.HasFailed ) { return result; }

			DomainAddEditPage domainAddEditPage = Page as DomainAddEditPage;

			if( this.isAddDialog )
			{
				domainAddEditPage.CheckConstraintsControl.CanAdd = false;
				domainAddEditPage.CheckConstraintsControl.CanEdit = false;
				domainAddEditPage.CheckConstraintsControl.CanDelete = false;
			}
			
			
			//Populating the Domain types drop down.
			foreach(string typeName in Enum.GetNames(typeof(SqlDatabaseType)))
			{
				// None is left out, so every other SqlDatabaseType name becomes an item whose text
				// and value are both that name.
				if( typeName != SqlDatabaseType.None.ToString())
				{
					domainAddEditPage.SqlTypeDropDownBoxControl.AddItem( new DropDownItem( typeName, typeName, null ));
				}
			}

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);

				// New domains start as String; edit mode instead sends the stored type name to the
				// drop down through a page command.
				if( isAddDialog )
				{
					domainColumn.SqlType = DefaultSqlType;
				}
				else
				{
					string sqlType = Converter.CastToString(domainColumn.SqlType);					
					result += Page.AddCommand( new CmdSetControlValue( SqlTypeDropDownBoxID, sqlType ));
				}


			result += ApplyDataTypeSelection();

			result += ApplyUserPermissions();

			return result;
		}

		/// <summary>
		/// Calls the base defaults, clears CompList, then calls the base again; the second call
		/// runs only if the first succeeded, and it sees an empty component list.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			if( result.IsSuccess )
			{
				CompList.Clear();
			}

			if( result.IsSuccess )
			{
				result = base.SetDefaultValues();
			}

			return result;
		}

		/// <summary>
		/// The casts assume that SaveStateSettings stored both values on an earlier request; they
		/// are read only if the base retrieval succeeded.
		/// </summary>
		protected override Result RetrieveStateSettings() 
		{
			Result result = base.RetrieveStateSettings();

			if( result.IsSuccess )
			{
				this.domainKey = (int)GetStateValue( DomainKeySVID );
				this.isAddDialog = (bool)GetStateValue( IsAddDialogSVID );
			}

			return result;
		}

		protected override void SaveStateSettings(bool final) 
		{
			base.SaveStateSettings(final);

			SaveStateValue( DomainKeySVID, this.domainKey );
			SaveStateValue( IsAddDialogSVID, this.isAddDialog );
		}

		/// <summary>
		/// Clears the two keys saved above; CheckConstraintKey is not cleared here.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();

			ClearStateValue( DomainKeySVID );
			ClearStateValue( IsAddDialogSVID );
		}

		#endregion

		#region RuleMethods
		/// <summary>
		/// Closes without saving and passes back the current domain key.
		/// </summary>
		public Result OnClose()
		{
			Result result = Result.Success;

			result = this.CloseModalView( true, domainKey );

			return result;
		}

		/// <summary>
		/// Shared save rule for both modes. For Double domains the default value is checked first.
		/// Add mode then goes to AddData; edit mode validates, uppercases the name, stamps the
		/// dependent tables and updates inside a transaction.
		/// </summary>
		public Result SaveData() 
		{
			Result result = Result.Success;

			IColumn domainColumn = (IColumn)this.CompList.GetByID(DomainID);

            if (domainColumn.SqlType == SqlDatabaseType.Double)
            {
                // Validate that the Default value is between 0 and 1
                bool valid = true;
                string msg = "Default value between 0 and 1 (i.e. 0.5) is requied.";
                try
                {
                    // When precision equals scale, the default must contain a "." and lie strictly
                    // between 0 and 1: "0.5" passes, "1.0" fails the range check with the first
                    // message, and "5" fails with the decimal message.
                    if (domainColumn.DataPrecision == domainColumn.DataScale)
                    {
                        double defaultValue = Converter.CastToDouble(domainColumn.DefaultValue);

                        if (domainColumn.DefaultValue.IndexOf(".") != -1)
                        {
                            if (defaultValue <= 0 || defaultValue >= 1) { valid = false; }
                        }
                        else
                        {
                            msg = "Specify a valid decimal value. ";
                            valid = false;
                        }
                    }
                    else
                    {
                        // Otherwise a non-blank default only has to convert; any exception from
                        // the cast falls into the catch below and shows the decimal message. A
                        // blank default is accepted.
                        if (domainColumn.DefaultValue.Trim().Length > 0)
                        {
                            double defaultValue = Converter.CastToDouble(domainColumn.DefaultValue);
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    valid = false;
                    msg = "Specify a valid decimal value. ";
                }
               
                // Shows the message on the default value box and returns the unchanged success
                // result, so nothing is saved and CloseModalView is not reached.
                if( !valid ) 
                {
                    Page.AddCommand( new CmdSetValidationMsg( DefaultValueEditBoxID, msg ));
                    return result;
                }
            }
           

			if( isAddDialog ) 
			{
				result = AddData();

				return result;
			}

			// Failed validation also returns success; the validation messages already set stay on
			// the page.
			if( !ValidatePageControls() ) { return Result.Success; }

			domainColumn.Name = domainColumn.Name.ToUpper();

			result += domainColumn.BeginTransaction();

			try
			{
				// Runs before the update, and its result joins the same result, so a failure here
				// also leads to rollback instead of commit.
				result += SetTableModified( (int)domainColumn.PrimaryKey );

				result += domainColumn.Update();

				if( result.IsSuccess ) 
				{
					result += domainColumn.CommitTransaction();
				} 
				else 
				{
					result += domainColumn.RollBackTransaction();
				}
			}
			catch( Exception e )
			{
				// An exception rolls back, shows the error box and adds an error result, so the
				// dialog is not closed.
				result += domainColumn.RollBackTransaction();
				OpenErrorBox( e );
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}

			if( result.IsSuccess )
			{
				result += this.CloseModalView(true, domainKey);
			}

			return result;
		}

		/// <summary>
		/// Add path: validates, uppercases the name and adds the column in a transaction. Unlike
		/// the edit path, it does not stamp tables.
		/// </summary>
		public Result AddData()
		{
			Result result = Result.Success;

			if( !ValidatePageControls() ) { return Result.Success; }

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);
			domainColumn.Name = domainColumn.Name.ToUpper();

			result += domainColumn.BeginTransaction();

			try
			{
				result += domainColumn.Add();

				if( result.IsSuccess ) 
				{
					result += domainColumn.CommitTransaction();
					// Captures the key assigned by Add, so CloseModalView hands the new domain's
					// key to the caller.
					this.domainKey = (int)domainColumn.PrimaryKey;
				} 
				else 
				{
					result += domainColumn.RollBackTransaction();
				}
			}
			catch( Exception e )
			{
				result += domainColumn.RollBackTransaction();
				OpenErrorBox( e );
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}

			if( result.IsSuccess )
			{
				result += this.CloseModalView(true, domainKey);
			}

			return result;
		}

		/// <summary>
		/// Creates an unsaved check constraint tied to the domain column and opens the child applet
		/// with true as its mode flag; OnCheckConstraintAddDialogClose runs when the child closes.
		/// </summary>
		public Result OnNewCheckConstraint() 
		{
			Result result = Result.Success;

			ICheckConstraint checkConstraint = (ICheckConstraint)ServerApplication.NewComponent( CheckConstraintClass, null, CurrentUser );
			checkConstraint.Column = (IColumn)CompList.GetByID(DomainID);
			result += CallChildApplet( CheckConstraintAddAppletMoniker, new EventDelegate( OnCheckConstraintAddDialogClose ), 
				true, checkConstraint );
						
			return result;
		}

		public Result OnEditCheckConstraint( object checkConstraintKey )
		{
			Result result = Result.Success;
			
			IComponent component = null;
			((IColumn)CompList.GetByID(DomainID)).CheckConstraints.FindByKey( checkConstraintKey, ref component );
			// The key is kept in state because the close callback runs on a later request and
			// needs it to find the edited constraint; the cast requires an int key.
			SaveStateValue( CheckConstraintKeySVID, (int)checkConstraintKey );
			result += CallChildApplet( CheckConstraintEditAppletMoniker, 
				new EventDelegate( OnCheckConstraintEditDialogClose ), false, (ICheckConstraint)component );

			return result;
		}

		/// <summary>
		/// Deletes each key the grid marked as deleted, each in its own transaction, and removes it
		/// from the in-memory collection only when its database delete did not fail. The grid
		/// refreshes once at the end, even if some deletes fail.
		/// </summary>
		public Result OnDeleteCheckConstraint()
		{
			Result result = Result.Success;

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);

			GridState gridState = GetControlValue( CheckConstraintsGridID ) as GridState;
			ArrayList checkConstraintsToDelete = gridState.DeletedKeys;

			foreach( int checkConstraint in checkConstraintsToDelete )
			{
				Result deleted = DeleteCheckConstraint( checkConstraint );
				result += deleted;
				if( !deleted.HasFailed )
				{
					result += domainColumn.CheckConstraints.RemoveByKey( checkConstraint );
				}
			}

			gridState.Refresh(true);

			return result;
		}
		
		public Result OnCheckConstraintAddDialogClose( params object[] args )
		{
			Result result = Result.Success;

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);
			// Reloads the domain so that its CheckConstraints collection reflects changes made
			// while the child was open, before the grid redraws.
			domainColumn.LoadByKey();

			GridState gridState = GetControlValue(CheckConstraintsGridID) as GridState;
			gridState.Refresh(true);

			return result;
		}

		public Result AddCheckConstraint( ICheckConstraint checkConstraint )
		{
			return checkConstraint.Add();
		}

		public Result OnCheckConstraintEditDialogClose( params object[] args ) 
		{
			Result result = Result.Success;

			// Uses the key saved by OnEditCheckConstraint; the matching constraint in the loaded
			// collection is written back with Update, and then the grid is refreshed.
			int checkConstraintKey = (int)GetStateValue( CheckConstraintKeySVID );
			ICheckConstraint checkConstraint = null;
			IComponent component = null;

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);
			domainColumn.CheckConstraints.FindByKey(checkConstraintKey, ref component);
			checkConstraint = component as ICheckConstraint;
			result += checkConstraint.Update();

			GridState gridState = GetControlValue(CheckConstraintsGridID) as GridState;
			gridState.Refresh(true);
			
			return result;
		}

		/// <summary>
		/// Rule for the type drop down: recomputes field visibility from the column's current
		/// SqlType.
		/// </summary>
		public Result OnSqlTypeSelected() 
		{
			Result result = Result.Success;

			result += ApplyDataTypeSelection();

			return result;
		}

		/// <summary>
		/// Uppercases the name whenever it changes; the save paths uppercase it again before
		/// writing.
		/// </summary>
		public Result OnNameChanged()
		{
			Result result = Result.Success;

			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);
			domainColumn.Name = domainColumn.Name.ToUpper();

			return result;
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Loads the constraint by key and stops if that fails. Otherwise, inside a transaction, it
		/// stamps the tables that use the constraint's column and deletes the constraint,
		/// committing only if both steps succeeded. An exception rolls back, shows the error box
		/// and adds an error result.
		/// </summary>
		protected Result DeleteCheckConstraint( int primaryKey )
		{
			Result result = Result.Success;

			ICheckConstraint checkConstraint = (ICheckConstraint)ServerApplication.NewComponent( CheckConstraintClass, null, CurrentUser );
			checkConstraint.PrimaryKey = primaryKey;

			result += checkConstraint.LoadByKey();

			if( result.HasFailed ) { return result; }

			checkConstraint.BeginTransaction();

			try 
			{
				result += SetTableModified( (int)checkConstraint.Column.PrimaryKey );
				result += checkConstraint.Delete();
				
				if( result.IsSuccess )
				{
					checkConstraint.CommitTransaction();
				}
				else 
				{
					checkConstraint.RollBackTransaction();
				}
			}
			catch( Exception e )
			{
				checkConstraint.RollBackTransaction();
				OpenErrorBox( e );
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}

			return result;
		}

		/// <summary>
		/// Loads the column, whose result is only added in, then every table that uses the domain,
		/// and sets each table's LatestChangeDate before updating it. The time is read once per
		/// table, so stamps can differ slightly. An update that throws adds an error result, and
		/// the loop continues with the next table.
		/// </summary>
		protected Result SetTableModified( int domainKey ) 
		{
			Result result = Result.Success;

			IColumn domainColumn = (IColumn)ServerApplication.NewComponent( ColumnClass, null, CurrentUser );
			domainColumn.PrimaryKey = domainKey;

			result += domainColumn.LoadByKey();

			ITableCollection tableCollection = (ITableCollection)ServerApplication.NewComponent( TableCollectionClass, null, CurrentUser );
			tableCollection.LoadTablesUsingDomain( domainKey );

			// Go through the table collection and set the latest chaned date
			foreach( ITable table in tableCollection )
			{
				DateTime now = ServerApplication.GetDateNow();
				table.LatestChangeDate = now;

				try 
				{
					result += table.Update();
				}
				catch( Exception e )
				{
					OpenErrorBox( e );
					result += new Result( 0L, ResultSeverity.Error, string.Empty );
				}
			}

			return result;
		}

		protected Result ApplyDataTypeSelection()
		{
			Result result = Result.Success;
			
			IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);
			SqlDatabaseType sqlType = domainColumn.SqlType;

			// Precision, scale and their label are shown only for Double, and the length box only
			// for String; any other type hides all four.
			if( sqlType == SqlDatabaseType.Double)
			{
				result += Page.AddCommand( new CmdSetControlAttribute( DataScaleEditBoxID, "Visible", true ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionEditBoxID, "Visible", true ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionLabelID, "Visible", true ));
			}
			else
			{
				result += Page.AddCommand( new CmdSetControlAttribute( DataScaleEditBoxID, "Visible", false ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionEditBoxID, "Visible", false ));
				result += Page.AddCommand( new CmdSetControlAttribute( DataPrecisionLabelID, "Visible", false ));
			}

			// hide length controls if not a string
			if( sqlType != SqlDatabaseType.String )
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
		/// Requires the base page validation first and returns false at once if it fails. Both
		/// domain checks then run, so an invalid CommonID and a String length of 0 show their
		/// messages together; a length of 1 passes.
		/// </summary>
		protected bool ValidatePageControls()
		{
			bool isValid = true;

			if ( base.ValidatePageControls() )
			{
				IColumn domainColumn = (IColumn)CompList.GetByID(DomainID);

				//	Valid characters for a CommonID
				if( !Validation.IsValidIdentifier( domainColumn.CommonID ) )
				{
					SetValidationMessage(CommonIDEditBoxID, CommonIDInvalidMessage);
					isValid = false;
				}
		
				// Validate that the length in at least 1 character (for string only)
				SqlDatabaseType sqlType = domainColumn.SqlType;
				if( sqlType == SqlDatabaseType.String && domainColumn.Length <= 0 ) 
				{
					SetValidationMessage(LengthEditBoxID, ZeroLengthValidationMessage);
					isValid = false;
				}
			}
			else
			{
				return false;
			}

			return isValid;
		}
		
		/// <summary>
		/// Sets this Applet's PageControls values to Read-Only depending on the permissions that have been given 
		/// to the current user.
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;

			//If the user doesn't have Write permision, visually disable this Applet's PageControls
			if (!CurrentUser.HasAccess((int)SecurityPermissions.MetaDataDomainsReadWrite))
			{
				//Get a reference to this Applet's ASPX Page 
				DomainAddEditPage domainAddEditPage = this.Page as DomainAddEditPage;

				// Without read-write permission, the first navigation item is removed, and item 1
				// of the bar becomes a Close button that runs the OnClose rule.
				domainAddEditPage.NavBar.Items.RemoveAt(0);
				
				domainAddEditPage.NavBar[1].PredefinedType = Welririx.UI.Web.Controls.Button.PredefinedButtons.Close;
				domainAddEditPage.NavBar[1].ClickRuleId = "OnClose";

				//Set Controls to Read-Only
				domainAddEditPage.NameEditBoxControl.Enabled = false;
				domainAddEditPage.SqlTypeDropDownBoxControl.Enabled = false;
				domainAddEditPage.CommonIDEditBoxControl.Enabled = false;
				domainAddEditPage.LengthEditBoxControl.Enabled = false;
				domainAddEditPage.DefaultValueEditBoxControl.Enabled = false;
				domainAddEditPage.DescriptionEditBoxControl.Enabled = false;
				domainAddEditPage.RemarksEditBoxControl.Enabled = false;
				domainAddEditPage.RequiredCheckBoxControl.Enabled = false;
				domainAddEditPage.ShortTitleEditBoxControl.Enabled = false;
				domainAddEditPage.LongTitleEditBoxControl.Enabled = false;
				domainAddEditPage.DisplayDescriptionEditBoxControl.Enabled = false;
				domainAddEditPage.CriteriaSearchOrderEditBoxControl.Enabled = false;
				domainAddEditPage.GridSearchOrderEditBoxControl.Enabled = false;

				// Read-only users also lose add and delete on the check constraint grid; the edit
				// setting is left as it was.
				domainAddEditPage.CheckConstraintsControl.CanDelete = false;
				domainAddEditPage.CheckConstraintsControl.CanAdd = false;
			}

			return result;
		}
		#endregion

	}
}
