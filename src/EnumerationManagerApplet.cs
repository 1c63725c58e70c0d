/*
 * Drives a web tree editor for enumeration groupings and their items. On first load it reads up to
 * 3000 groupings sorted by name and registers the collection under EnumerationGroupingsID. It then
 * sends tree commands that build a root node with one child per grouping. Expanding a grouping
 * loads that grouping's items and sends them as child nodes. Context-menu entries on each node
 * name public handler methods, which open child applets for add or edit, or a confirmation box
 * before delete. Dialog-close callbacks then patch the tree, and node IDs carry the primary key
 * after an underscore so handlers can recover it.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.MetaData;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Web.HttpHandlers;

namespace Welririx.MetaData
{
	public class EnumerationManagerApplet : ContainedVisualApplet
	{
		// constants
		private const string EnumerationGroupingClass			= "Welririx.MetaData.EnumerationGrouping";
		/// <summary>
		/// Type names handed to ServerApplication.NewComponent; the grouping and item components
		/// are created fresh per operation, the collection once in InitialLoad.
		/// </summary>
		private const string EnumerationGroupingCollectionClass	= "Welririx.MetaData.EnumerationGroupingCollection";
		private const string EnumerationValueClass				= "Welririx.MetaData.EnumerationItem";

		/// <summary>
		/// Every tree command addresses the control by ControlDecorator followed by this ID.
		/// </summary>
		private const string EnumerationManagerTreeID			= "EnumerationManagerTree";
		/// <summary>
		/// An 's' follows "Grouping" here, so the root ID never starts with
		/// EnumerationGroupingNodePrefix, and ExtractPrimaryKey cannot parse it.
		/// </summary>
		private const string EnumerationGroupingsRootNodeID		= "EnumerationGroupingsRoot";

		/// <summary>
		/// Node IDs are a prefix plus the primary key, e.g. grouping 42 becomes
		/// "EnumerationGrouping_42"; ExtractPrimaryKey relies on the key following the first
		/// underscore.
		/// </summary>
		private const string EnumerationGroupingNodePrefix		= "EnumerationGrouping_";
		private const string EnumerationValueNodePrefix			= "EnumerationValue_";
		
		private const string EnumerationGroupingsRootNodeText	= "Enumeration Collections";
		private const string CreateEnumerationGroupingText      = "Create Enumeration Collection";
		private const string CreateEnumerationValueText         = "Create Enumeration Value";

    	/// <summary>
    	/// Edit and delete texts are prefixes; the node's display name is appended, e.g. "Delete "
    	/// plus "Colors" gives "Delete Colors".
    	/// </summary>
    	private const string EditEnumerationGroupingText		= "Edit ";
    	private const string EditEnumerationValueText			= "Edit ";

		private const string DeleteEnumerationGroupingText		= "Delete ";
		private const string DeleteEnumerationValueText			= "Delete ";

		private const string EnumerationGroupingsID				= "EnumerationGroupings";

		/// <summary>
		/// Add and edit use the same applet per entity type; the calls differ only in the flag and
		/// key arguments passed to CallChildApplet.
		/// </summary>
		private const string EnumerationGroupingEditAppletMoniker	= "Welririx.MetaData.EnumerationGroupingApplet";
		private const string EnumerationGroupingAddAppletMoniker	= "Welririx.MetaData.EnumerationGroupingApplet";

		private const string EnumerationValueEditAppletMoniker	= "Welririx.MetaData.EnumerationValueApplet";
		private const string EnumerationValueAddAppletMoniker	= "Welririx.MetaData.EnumerationValueApplet";

		/// <summary>
		/// Items whose primary key equals this value are left out when a grouping node is
		/// populated.
		/// </summary>
		private const int NullPrimaryKey						= 1;
		/// <summary>
		/// Upper bound on groupings loaded for the root node, applied to the collection before
		/// Load.
		/// </summary>
		private const int EnumCollectionMaxSize					= 3000;
		
		public EnumerationManagerApplet()
		{
			// void
		}


		#region Initialize View

		/// <summary>
		/// Nothing to prepare for this view; it always reports Success.
		/// </summary>
		public override Result InitView()
		{
			Result result = Result.Success;
			
			return result;
		}


		protected override string PageUrl
		{
			get { return PagePath + "/EnumerationManagerView.ascx"; }
		}

		#endregion

		#region State Settings

		/// <summary>
		/// Stops only if the base load fails; after that each step runs even if an earlier one
		/// failed, and their results are combined with +.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if( result.HasFailed )
			{
				return result;
			}

			// EnumerationGroupings
			IEnumerationGroupingCollection	enumerationGroupingColl = (IEnumerationGroupingCollection)ServerApplication.NewComponent( EnumerationGroupingCollectionClass, null, CurrentUser );
            // Groupings come back ordered by Name ascending, matching the root node's sort by
            // text.
            result = result + enumerationGroupingColl.SetOrderBy( new Object[] {"Name", OrderByDirection.Ascending} );
			enumerationGroupingColl.MaxCollectionRecords = EnumCollectionMaxSize;
			result = result + enumerationGroupingColl.Load();
			// PopulateEnumerationGroupingsRootNode reads this collection back from CompList by
			// this ID, so registration must come before that call.
			AddComponent( enumerationGroupingColl, EnumerationGroupingsID );

			// Add empty Tree root node
			result = result + Page.AddCommand( new CmdAddRootTreeNode( ControlDecorator + EnumerationManagerTreeID, ConstructEnumerationGroupingsRootNode() ) );

			// Construct tree nodes
			result = result + PopulateEnumerationGroupingsRootNode();

			return result;
		}


		/// <summary>
		/// Runs the base defaults, empties CompList only if that succeeded, then runs the base
		/// defaults again on the emptied list.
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

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			return result;
		}
		
		protected override void SaveStateSettings( bool final )
		{
			base.SaveStateSettings( final );
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		#endregion

		#region Events
			
		/// <summary>
		/// Clears every registered component, including the grouping collection stored by
		/// InitialLoad, resets defaults and swaps the "MetaDataView" view to this applet's PageUrl.
		/// </summary>
		public Result ShowAppletView()
		{
			Result result = Result.Success;

			CompList.Clear();
			result = result + SetDefaultValues();	
			result = result + SwapView( "MetaDataView", this.PageUrl );

			return result;
		}

		/// <summary>
		/// Dispatches on the tree's action node: the root rebuilds all groupings, a grouping node
		/// reloads its items, and any other ID, such as a value node, returns Success without
		/// sending commands.
		/// </summary>
		public Result PopulateNodeChildren()
		{
			Result result = Result.Success;

			TreeSelectionState selectionState =  GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;
			string parentNodeID = selectionState.ActionNodeId;

			if(parentNodeID == EnumerationGroupingsRootNodeID)
			{
				result = PopulateEnumerationGroupingsRootNode();
			}
			else if(parentNodeID.StartsWith(EnumerationGroupingNodePrefix))
			{
				result = PopulateEnumerationGroupingNode(parentNodeID);
			}
			return result;
		}

		#region EnumerationGrouping

		/// <summary>
		/// Opens the grouping applet with flag true and key -1; OnEnumerationGroupingAddDialogClose
		/// receives the outcome.
		/// </summary>
		public Result OnAddEnumerationGrouping()
		{
			Result result = Result.Success;

			result += CallChildApplet( EnumerationGroupingAddAppletMoniker, 
				new EventDelegate( OnEnumerationGroupingAddDialogClose ),
				true, -1 );
			
			return result;
		}


		public Result OnEditEnumerationGrouping()
		{
			Result result = Result.Success;
			
			TreeSelectionState selectionState = GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;
			string nodeName = selectionState.ActionNodeId;

			// A node ID like "EnumerationGrouping_42" yields 42, which the edit applet receives as
			// its key.
			int primaryKey = ExtractPrimaryKey(nodeName);

			result = result + CallChildApplet( EnumerationGroupingEditAppletMoniker,
				new EventDelegate( OnEnumerationGroupingEditDialogClose ),
				false, primaryKey );

			return result;
		}

		/// <summary>
		/// Loads the grouping only to put its Name into the localized "ConfirmDelete" text; the
		/// delete itself runs in OnConfirmDeleteEnumerationGrouping.
		/// </summary>
		public Result OnPromptDeleteEnumerationGrouping()
		{
			TreeSelectionState selectionState = GetControlValue<TreeSelectionState>( ControlDecorator + EnumerationManagerTreeID );
			int	primaryKey = ExtractPrimaryKey(selectionState.ActionNodeId);
			IEnumerationGrouping enumerationGrouping = ServerApplication.NewComponent<IEnumerationGrouping>();
			enumerationGrouping.PrimaryKey = primaryKey;
			enumerationGrouping.LoadByKey().Assert();
			return OpenQuestionBox( LoadLocalString( "ConfirmDelete", enumerationGrouping.Name ), new EventDelegate(OnConfirmDeleteEnumerationGrouping) );
		}

		public Result OnConfirmDeleteEnumerationGrouping(params object[] args)
		{
			Result result = Result.Success;

			// The answer is compared after ToUpper, so "yes", "Yes" and "YES" all delete; null or
			// empty args, or any other answer, change nothing.
			if( args != null && args.Length > 0 && args[0].ToString().ToUpper().Equals("YES") )
			{
				result += OnDeleteEnumerationGrouping();
			}
			
			return result;
		}
		
		public Result OnDeleteEnumerationGrouping()
		{
			Result result = Result.Success;

			// Without access the method returns Success and deletes nothing; the same check
			// decides whether ConstructEnumerationGroupingNode offers a Delete entry.
			if( !CurrentUser.HasAccess(10564) )
			{
				return result;
			}

			TreeSelectionState selectionState =  GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;

			string nodeName = selectionState.ActionNodeId;
			int	primaryKey = ExtractPrimaryKey(nodeName);
			
			result = DeleteEnumerationGrouping( primaryKey );

			// The tree node is removed only when the delete did not fail, so the tree keeps
			// showing groupings that are still stored.
			if( !result.HasFailed )
			{
				result = result + Page.AddCommand( new CmdTreeDeleteNode( ControlDecorator + EnumerationManagerTreeID, nodeName ) );
			}
			
			return result;
		}
	
		/// <summary>
		/// args[0] carries the edited name; the node is rebuilt under its existing ID so its label
		/// and its Edit and Delete menu texts show the new name.
		/// </summary>
		public Result OnEnumerationGroupingEditDialogClose(params object[] args)
		{
			Result result = Result.Success;

			int primaryKey = (int) args[1];
			TreeSelectionState selectionState =  GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;
			string nodeID = selectionState.ActionNodeId;

			string EnumerationGroupingName = (string)args[0];
			TreeNodeWeb newNode = null;

			newNode = ConstructEnumerationGroupingNode( nodeID, EnumerationGroupingName );
			
			result = result + Page.AddCommand( new CmdTreeReplaceNode( ControlDecorator + EnumerationManagerTreeID, nodeID, newNode ) );

			return result;
		}


		/// <summary>
		/// args[0] is the new grouping's name and args[1] its key; -1 means nothing was created, so
		/// the tree is left alone. Key 57 adds node "EnumerationGrouping_57" under the root.
		/// </summary>
		public Result OnEnumerationGroupingAddDialogClose(params object[] args)
		{
			Result result = Result.Success;

			string EnumerationGroupingName = (string)args[0];
			int primaryKey = (int)args[1];

			if( primaryKey != -1 )
			{
				string	nodeID = EnumerationGroupingNodePrefix + primaryKey;

				result = result + Page.AddCommand( new CmdAddTreeNode( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingsRootNodeID, ConstructEnumerationGroupingNode( nodeID, EnumerationGroupingName ) ) );
			}
		
			return result;
		}

		#endregion

		#region EnumerationValue

		public Result OnAddEnumerationValue()
		{
			Result result = Result.Success;

			TreeSelectionState selectionState = GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;
			string nodeName = selectionState.ActionNodeId;

			// The action node is a grouping here, so this is the parent grouping key; -1 follows
			// it as the key of the item to create.
			int primaryKey = ExtractPrimaryKey(nodeName);

			result += CallChildApplet( EnumerationValueAddAppletMoniker,
				new EventDelegate( OnEnumerationValueAddDialogClose ),
				true, primaryKey, -1 );

			return result;
		}
	
		public Result OnEditEnumerationValue()
		{
			Result result = Result.Success;

			TreeSelectionState selectionState = GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;
			string nodeName = selectionState.ActionNodeId;

			int primaryKey = ExtractPrimaryKey(nodeName);

			// The item is loaded to find its grouping's key, which the edit applet receives
			// together with the item key.
			IEnumerationItem enumerationValue = (IEnumerationItem)ServerApplication.NewComponent( EnumerationValueClass, 
				null, CurrentUser );
			enumerationValue.PrimaryKey = primaryKey;
			result = result + enumerationValue.LoadByKey();

			result = result + CallChildApplet( EnumerationValueEditAppletMoniker,
				new EventDelegate( OnEnumerationValueEditDialogClose ),
				false, enumerationValue.EnumerationGrouping.PrimaryKey, primaryKey );

			return result;
		}

		/// <summary>
		/// Same prompt flow as for groupings, but the item's CommonID goes into the confirmation
		/// text.
		/// </summary>
		public Result OnPromptDeleteEnumerationValue()
		{
			TreeSelectionState selectionState = GetControlValue<TreeSelectionState>( ControlDecorator + EnumerationManagerTreeID );
			int	primaryKey = ExtractPrimaryKey(selectionState.ActionNodeId);
			IEnumerationItem enumerationItemValue = ServerApplication.NewComponent<IEnumerationItem>();
			enumerationItemValue.PrimaryKey = primaryKey;
			enumerationItemValue.LoadByKey().Assert();
			return OpenQuestionBox( LoadLocalString( "ConfirmDelete", enumerationItemValue.CommonID ), new EventDelegate(OnConfirmDeleteEnumerationValue) );
		}

		public Result OnConfirmDeleteEnumerationValue(params object[] args)
		{
			Result result = Result.Success;

			if( args != null && args.Length > 0 && args[0].ToString().ToUpper().Equals("YES") )
			{
				result += OnDeleteEnumerationValue();
			}
			
			return result;
		}
		
		public Result OnDeleteEnumerationValue()
		{
			Result result = Result.Success;

			// Same access check as for groupings; without it the method returns Success and
			// nothing is deleted.
			if( !CurrentUser.HasAccess(10564) )
			{
				return result;
			}

			TreeSelectionState selectionState =  GetControlValue( ControlDecorator + EnumerationManagerTreeID ) as TreeSelectionState;

			string nodeName = selectionState.ActionNodeId;
			int	primaryKey = ExtractPrimaryKey(nodeName);
			
			result = DeleteEnumerationValue( primaryKey );

			if( !result.HasFailed )
			{
				result = result + Page.AddCommand( new CmdTreeDeleteNode( ControlDecorator + EnumerationManagerTreeID, nodeName ) );
			}
			
			return result;
		}

		/// <summary>
		/// args[1] is the item key and args[2] its grouping key. Unless the item key is -1, the
		/// whole grouping node is reset and refilled rather than one node inserted, so the new item
		/// appears in CommonID order.
		/// </summary>
		public Result OnEnumerationValueAddDialogClose(params object[] args)
		{
			Result result = Result.Success;
			
			int primaryKey = (int) args[1];
			int parentPrimaryKey = (int) args[2];

			if( primaryKey != -1 )
			{
				string	parentNodeID = EnumerationGroupingNodePrefix + parentPrimaryKey;

				result += PopulateEnumerationGroupingNode(parentNodeID);
			}
	
			return result;
		}

		/// <summary>
		/// Edit refreshes the parent grouping the same way, since a changed CommonID or value
		/// changes the item's label and its place in the order.
		/// </summary>
		public Result OnEnumerationValueEditDialogClose(params object[] args)
		{
			Result result = Result.Success;

			int primaryKey = (int) args[1];
			int parentPrimaryKey = (int) args[2];

			if( primaryKey != -1 )
			{
				string	parentNodeID = EnumerationGroupingNodePrefix + parentPrimaryKey;

				result += PopulateEnumerationGroupingNode(parentNodeID);
			}

			return result;
		}
	
		#endregion

		#endregion

		#region Tree Methods

		/// <summary>
		/// The root only offers a context-menu entry for creating a grouping; IsSortedByText orders
		/// its children by label.
		/// </summary>
		protected TreeNodeWeb ConstructEnumerationGroupingsRootNode()
		{
			TreeNodeWeb	treeNode = new TreeNodeWeb( EnumerationGroupingsRootNodeID, EnumerationGroupingsRootNodeText );
			treeNode.IconUrl = "none";

			// The second MenuCommand argument matches a public handler method's name, so renaming
			// a handler means updating the string.
			MenuCommand	menuCommand = new MenuCommand( CreateEnumerationGroupingText, "OnAddEnumerationGrouping" );
			treeNode.ContextMenu.Add( menuCommand );

			treeNode.IsSortedByText = true;

			return treeNode;
		}

		protected TreeNodeWeb ConstructEnumerationGroupingNode( string EnumerationGroupingID, string EnumerationGroupingName )
		{
			TreeNodeWeb	treeNode = new TreeNodeWeb( EnumerationGroupingID, EnumerationGroupingName );
			treeNode.IconUrl = "none";

			MenuCommand	menuCommand = null;

			menuCommand = new MenuCommand( CreateEnumerationValueText, "OnAddEnumerationValue" );
			treeNode.ContextMenu.Add( menuCommand );

			menuCommand = new MenuCommand( EditEnumerationGroupingText + EnumerationGroupingName, "OnEditEnumerationGrouping" );
			treeNode.ContextMenu.Add( menuCommand );

			// The Delete entry appears only for users passing the same access check that
			// OnDeleteEnumerationGrouping repeats.
			if(CurrentUser.HasAccess(10564))
			{
				menuCommand = new MenuCommand( DeleteEnumerationGroupingText + EnumerationGroupingName, "OnPromptDeleteEnumerationGrouping" );
				treeNode.ContextMenu.Add( menuCommand );
			}

			return treeNode;
		}
	
		protected TreeNodeWeb ConstructEnumerationValueNode( string enumerationValueID, string enumerationValueName )
		{		
			TreeNodeWeb	treeNode = new TreeNodeWeb( enumerationValueID, enumerationValueName );
			treeNode.IconUrl = "none";

			MenuCommand	menuCommand = null;

			menuCommand = new MenuCommand( EditEnumerationValueText + enumerationValueName, "OnEditEnumerationValue" );
			treeNode.ContextMenu.Add( menuCommand );
			

			if(CurrentUser.HasAccess(10564))
			{
				menuCommand = new MenuCommand( DeleteEnumerationValueText + enumerationValueName, "OnPromptDeleteEnumerationValue" );
				treeNode.ContextMenu.Add( menuCommand );
			}

			// Value nodes are marked as having no children; PopulateNodeChildren has no branch for
			// their prefix.
			treeNode.MightHaveChildren = false;

			return treeNode;
		}
	
		#endregion
	
		#region Populate methods

		/// <summary>
		/// Sends a reset, then CmdNoMoreTreeNodes, each returning early on failure, then one
		/// replace command carrying a freshly built root with every grouping as a child.
		/// </summary>
		protected Result PopulateEnumerationGroupingsRootNode()
		{
			Result result		= Result.Success;

			// The collection registered by InitialLoad is not reloaded here, so the children
			// reflect that earlier load.
			IEnumerationGroupingCollection	enumerationGroupingColl = (IEnumerationGroupingCollection)CompList.GetByID( EnumerationGroupingsID );

			// Clear treeNode
			result = Page.AddCommand( new CmdResetNode( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingsRootNodeID ) );
			if( result.HasFailed )
			{
				return result;
			}

			// Let applet know not to wait for any more children AddNode commands
			result = Page.AddCommand( new CmdNoMoreTreeNodes( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingsRootNodeID ) );
			if( result.HasFailed )
			{
				return result;
			}

			TreeNodeWeb	rootNode = ConstructEnumerationGroupingsRootNode();

			foreach( IEnumerationGrouping enumerationGrouping in enumerationGroupingColl )
			{
				// Find the primary key
				string	nodeID			= EnumerationGroupingNodePrefix + enumerationGrouping.PrimaryKey;
				TreeNodeWeb	childNode	= ConstructEnumerationGroupingNode(nodeID, enumerationGrouping.Name);
				rootNode.Children.Add(childNode);
			}

			result = result + Page.AddCommand(new CmdTreeReplaceNode( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingsRootNodeID, rootNode ));

			return result;
		}


		/// <summary>
		/// Unlike the root, item nodes are sent as separate CmdAddTreeNode commands after the reset
		/// and CmdNoMoreTreeNodes; results are combined, so later steps still run after a failure.
		/// </summary>
		protected Result PopulateEnumerationGroupingNode( string EnumerationGroupingNode )
		{
			Result result		= Result.Success;

			result = result + Page.AddCommand( new CmdResetNode( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingNode ) );
			
			result = result + Page.AddCommand( new CmdNoMoreTreeNodes( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingNode ) );
			
			int primaryKey = ExtractPrimaryKey(EnumerationGroupingNode);

			IEnumerationGrouping enumerationGroup = (IEnumerationGrouping)ServerApplication.NewComponent( EnumerationGroupingClass, null, CurrentUser );
			enumerationGroup.PrimaryKey = primaryKey;
			result = result + enumerationGroup.LoadByKey();

			if( enumerationGroup != null )
			{
				string EnumerationGroupingParentID = EnumerationGroupingNodePrefix + enumerationGroup.PrimaryKey;

				// Items are sorted by CommonID ascending before Load.
				result = result + enumerationGroup.EnumerationItems.SetOrderBy( "CommonID", OrderByDirection.Ascending );

				result = result + enumerationGroup.EnumerationItems.Load();
				
				foreach( IEnumerationItem enumerationGroupItem in enumerationGroup.EnumerationItems )
				{
					// Ignore null enumeration item
					if( (int)enumerationGroupItem.PrimaryKey != NullPrimaryKey )
					{
						string displayValue = null;

						// A non-empty CommonID is shown with the value in parentheses: CommonID
						// "RED" with value "1" gives "RED (1)"; with an empty CommonID only "1" is
						// shown.
						if (enumerationGroupItem.CommonID != "")
						{
							displayValue = enumerationGroupItem.CommonID + " (" + enumerationGroupItem.EnumItemVal + ")";
						}
						else
						{
							displayValue = enumerationGroupItem.EnumItemVal;
						}
						result = result + Page.AddCommand( new CmdAddTreeNode( ControlDecorator + EnumerationManagerTreeID, EnumerationGroupingNode, ConstructEnumerationValueNode(EnumerationValueNodePrefix + enumerationGroupItem.PrimaryKey, displayValue ) ) );
					}
				}	
			}
			
			return result;
		}
		#endregion
		
		#region Create/Delete methods

		/// <summary>
		/// Deletes inside a transaction. It commits only when Delete succeeds and rolls back on a
		/// failed result or an exception. An exception is shown in an error box and fails the
		/// result.
		/// </summary>
		protected Result DeleteEnumerationGrouping( int primaryKey )
		{
			Result result = Result.Success;

			IEnumerationGrouping enumerationGrouping = (IEnumerationGrouping)ServerApplication.NewComponent( EnumerationGroupingClass, 
				null, CurrentUser );
			enumerationGrouping.PrimaryKey = primaryKey;
			result = result + enumerationGrouping.LoadByKey();
			// A failed load returns before BeginTransaction, so no transaction is opened.
			if( result.HasFailed )
			{
				return result;
			}

			enumerationGrouping.BeginTransaction();

			try
			{
				result = enumerationGrouping.Delete();

				if( result.IsSuccess )
				{
					enumerationGrouping.CommitTransaction();
				}
				else
				{
					enumerationGrouping.RollBackTransaction();
				}
			}
			catch( Exception e )
			{
				enumerationGrouping.RollBackTransaction();
				OpenErrorBox(e);
				// The added error has code 0 and empty text; it makes HasFailed true, so the
				// caller does not remove the tree node.
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}
			return result;
		}

		/// <summary>
		/// Same steps as DeleteEnumerationGrouping for one item: load by key, then delete in a
		/// transaction that commits only on success and rolls back on a failed result or exception,
		/// which is also shown in an error box.
		/// </summary>
		protected Result DeleteEnumerationValue( int primaryKey )
		{
			Result result = Result.Success;

			IEnumerationItem enumerationValue = (IEnumerationItem)ServerApplication.NewComponent( EnumerationValueClass, 
				null, CurrentUser );
			enumerationValue.PrimaryKey = primaryKey;
			result = result + enumerationValue.LoadByKey();
			if( result.HasFailed )
			{
				return result;
			}

			enumerationValue.BeginTransaction();

			try
			{
				result = enumerationValue.Delete();

				if( result.IsSuccess )
				{
					enumerationValue.CommitTransaction();
				}
				else
				{
					enumerationValue.RollBackTransaction();
				}
			}
			catch( Exception e )
			{
				enumerationValue.RollBackTransaction();
				OpenErrorBox(e);
				result += new Result( 0L, ResultSeverity.Error, string.Empty );
			}
			
			return result;
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Parses the text after the first underscore. For "EnumerationValue_7" the '_' is at index
		/// 16, so Remove(0, 17) leaves "7". With no underscore IndexOf gives -1, nothing is removed
		/// and the whole ID goes to int.Parse, which throws unless it is numeric.
		/// </summary>
		protected int ExtractPrimaryKey( string nodeID )
		{
			int primaryKey = -1;
			primaryKey = int.Parse( nodeID.Remove( 0, nodeID.IndexOf( '_' ) + 1 ) );

			return primaryKey;
		}

		#endregion

	}
}
