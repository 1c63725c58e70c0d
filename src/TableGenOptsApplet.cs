using System;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// Modal options dialog that generates database tables for one selected table node or for a
	/// whole product family node, then opens the database log popup.
	/// </summary>
	public class TableGenOptsApplet : VisualApplet
	{
        /// <summary>
        /// Moniker of the child applet that shows the database log from m_iStartingLogKey onward.
        /// </summary>
        private const string DatabaseLogPopupAppletMoniker = "Welririx.MetaData.DatabaseLogPopupApplet";

        // Starting log key of matching generation. Retrieved from 
        // the MDInstaller object used to generate the tables
        private int m_iStartingLogKey;

		/// <summary>
		/// The selected node.
		/// </summary>
		private string m_sNode;

        /// <summary>
        /// Indicates whether a single table is represented by the selected node.
        /// </summary>
        private bool m_bSingleTableRepresented;

		public TableGenOptsApplet()
		{
			// Trivial implementation. Nothing to do in a default constructor. 
		}

        #region Initialization
        override protected Result InitialLoad()
		{
			Result result = base.InitialLoad() ;
			
			if (result.HasFailed)
			{
				return result ;
			}

            // The lock override only matters for family generation, so the checkbox is hidden for
            // a single table and OnGenerateTable never reads it then.
            if (m_bSingleTableRepresented)
            {
                // This assumes the page is always a TableGenOpts page; any other page type makes
                // this null and the next line throws.
                TableGenOpts page = Page as TableGenOpts;
                page.IgnoreLockControl.Visible = false;
            }

			return result;
		}

        override public Result InitView()
        {			

			// Provide the base class with the information that it needs to 
			// Open the window as a modal window:
			//		1) the window title
			//		2) the web page that should be loaded
			//		3) the size of the window
			var result= OpenModalWindow(PagePath + "/TableGenOpts.aspx", 300, 236, "Generation Options");

			return result ;
		}

		/// <summary>
		/// Assumes that the Applet has not been initialized. This method should be 
		/// called instead of the InitView(stateSettingName) for the creation of new applets. 
		/// That method relies on an existing AppletState object.
		/// </summary>
		/// <param name="sNode">The node currently selected</param>
		 public Result InitView(string sNode, bool bSingleTable)
		{
			// Save the node in a member so that is can be saved and retrieved as
			// a state setting
			m_sNode = sNode;

            // Save the information as to whether a single table is 
            // represented by the selected node
            m_bSingleTableRepresented = bSingleTable;

			// Provide the base class with the information that it needs to 
			// Open the window as a modal window:
			//		1) the window title
			//		2) the web page that should be loaded
			//		3) the size of the window
			var result= OpenModalWindow(PagePath + "/TableGenOpts.aspx", 300, 236, "Generation Options");
			return result;
		}
		#endregion


		#region State Settings
		/// <summary>
		/// Retrieves all of the state settings known to this Applet and initializes itself to the 
		/// settings that were retrieved.
		/// </summary>
		/// <returns>A Result representing the success/failure of the operation.</returns>
		override protected Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			
			if (result.IsSuccess)
			{				
				// These casts throw if the values were never saved, so SaveStateSettings must
				// always store both keys under these exact names.
				m_bSingleTableRepresented = (bool) GetStateValue("m_bSingleTableRepresented");
				m_sNode =  (string) GetStateValue("m_sNode");
			}
			
			return result;
		}

		/// <summary>
		/// Saves state settings for this Applet. This method expects an AppletState object to 
		/// have already been set, as this Applet is assumed to have been already created.
		/// </summary>
		/// <param name="final"></param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
            SaveStateValue("m_bSingleTableRepresented", m_bSingleTableRepresented);
			SaveStateValue("m_sNode", m_sNode);
		}

		/// <summary>
		/// Removes any data that was saved between Page requests.
		/// This should be overriden by Applets that have custom serialized state settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();	
			ClearStateValue("m_bSingleTableRepresented");
			ClearStateValue("m_sNode");
		}
		#endregion

		/// <summary>
		/// Reads the options, dispatches on the node ID prefix and, on success, opens the log popup
		/// starting at the key of this run.
		/// </summary>
		public Result OnGenerateTable()
		{
			Result result	=	Result.Success;
			string sNode	=	m_sNode;
			bool bOverrideLock = false;
            // cbIgnoreLock is read only for family nodes, since it is hidden when a single table
            // is represented.
            bool bForce = (bool)GetControlValue("cbForce");
            if (!m_bSingleTableRepresented)
            {
                bOverrideLock = (bool)GetControlValue("cbIgnoreLock");
            }

            // This flag stays set for the whole generation and is cleared below on every path
            // through the branches, including an exception.
            ServerApplication.g_bDatabaseBeingUpdated = true;

			try
			{
				// m_sNode is dereferenced here before the null checks below, so a null node throws at
				// this point. Both product-families root nodes, and any node that is neither a table
				// nor a family, generate nothing.
				if(m_sNode.ToString().ToUpper().CompareTo("WELRIRIXPRODUCTFAMILIES")==0 || m_sNode.ToString().ToUpper().CompareTo("AGENCYPRODUCTFAMILIES")==0)
				{
				}
				else if (m_sNode!=null && m_sNode.StartsWith("Table_"))
				{
					// For example "Table_42" gives 42.
					sNode			=	m_sNode.Substring("Table_".Length);
                    // int.Parse throws a FormatException on a non-numeric key rather than returning a
                    // failed Result.
                    result = CreateSingle(int.Parse(sNode), bForce);
				}
				else if(m_sNode!=null && m_sNode!="Root" && m_sNode.StartsWith("Family_"))
				{
                    sNode = m_sNode.Substring("Family_".Length);
                    result = CreateByProductFamily(sNode, bForce, bOverrideLock);
				}
			}
			finally
			{
				// Cached column offsets are cleared after every generation attempt, whatever the
				// result.
				ServerApplication.ClearColumnOffsets();
                ServerApplication.g_bDatabaseBeingUpdated = false;
			}

            if (result.IsSuccess && m_iStartingLogKey != 0)
            {
                // The log popup opens only after a successful run, since m_iStartingLogKey is set
                // only then.
                result += CallChildApplet(DatabaseLogPopupAppletMoniker, null, true, m_iStartingLogKey);
            }
			return result;				
		}

        private Result CreateSingle(int iTableKey, bool bForce)
        {
            MDInstaller _objMDInstaller;
            Result result = Result.Success;

            _objMDInstaller = new MDInstaller();

            if (result.IsSuccess)
            {
                result = _objMDInstaller.CreateDBAlterationAndProcess(iTableKey, 
                                                                      bForce,
                                                                      CurrentUser.GetProvider(),
                                                                      null);
            }

            // This unlock runs even when processing failed, although no Lock was taken on this
            // path.
            _objMDInstaller.UnLock(CurrentUser.GetProvider());

            // If the publishing run was successful, retrieve the 
            // starting log key of the database log entry created for
            // this run and save it so the database log can be displayed
            if (result.IsSuccess)
            {
                // The starting log key is read only after success, so a failed run keeps the
                // previous key.
                _objMDInstaller.GetStartingLogKey(out m_iStartingLogKey);
            }

            return result;
        }

        private Result CreateByProductFamily(string sProductFamilyKey, bool bForce, bool bOverrideLock)
        {
            MDInstaller _objMDInstaller;
            Result result = Result.Success;

            _objMDInstaller = new MDInstaller();

            if (bOverrideLock)
            {
                // StealLock takes the lock even if another user holds it; Lock fails in that case
                // and processing is skipped.
                result = _objMDInstaller.StealLock(CurrentUser.UserName, CurrentUser.GetProvider());
            }
            else
            {
                result = _objMDInstaller.Lock(CurrentUser.UserName, CurrentUser.GetProvider());
            }

            // The key is parsed after locking, so a bad key throws while the lock is still held
            // and the UnLock below never runs.
            int iProductFamilyKey = int.Parse(sProductFamilyKey);
            if (result.IsSuccess)
            {
                result = _objMDInstaller.CreateDBAlterationAndProcessForAProductFamily(
                    iProductFamilyKey,
                    bForce,
                    CurrentUser.GetProvider(),
                    null);
             }

             // Unlock always follows, including when locking itself failed.
             _objMDInstaller.UnLock(CurrentUser.GetProvider());

            // If the publishing run was successful, retrieve the 
            // starting log key of the database log entry created for
            // this run and save it so the database log can be displayed
            if (result.IsSuccess)
            {
                _objMDInstaller.GetStartingLogKey(out m_iStartingLogKey);
            }

            return result;
        }
	}
}
