/*
 * Lists the product family folders found under the application's deployment directory as root
 * nodes of a tree, and imports metadata for the nodes the user selects. On the initial load, the
 * physical application path from the hosting InstallerPage is extended with the deployment
 * subfolder, and that path is carried in state across postbacks. RunDefinitionUpdate takes an
 * installer lock, imports the selected families and reads the starting log key, releasing the lock
 * in a finally block. It then either shows a message when no families were chosen or opens the
 * database log popup with that key.
 */
namespace Welririx.MetaData
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Collections.Specialized;
	using System.Web.UI.HtmlControls;

	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.AccessControl;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events; 

	public class InstallerApplet : VisualApplet
	{

		#region Constants (Class) 

		private const string DatabaseLogPopupAppletMoniker		= "Welririx.MetaData.DatabaseLogPopupApplet";

		#endregion

		#region Fields (Instance)

		/// <summary>
		/// Folder holding one subdirectory per product family. It is set in InitialLoad and
		/// restored from state on later requests, and GetProductFamilies reads it.
		/// </summary>
		private string m_sMapPath					= null;


		#endregion

		#region Constructors

		public InstallerApplet(){}

		#endregion

		#region Applet Methods

		public override Result InitView()
		{
			Result result = SetViewPage(PagePath + "/InstallerPage.aspx");

			return result;
		}

		#endregion

		#region Super/Sub Class Overridden Methods

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();
			if(result.IsSuccess)
			{
				// The view page set in InitView must be an InstallerPage, otherwise page is null
				// here.
				InstallerPage page = this.VContext.Page as InstallerPage;
				m_sMapPath = page.getMapPath;
				// For example, an application root mapped to C:\app becomes C:\app\Deployment
				// Files\ProductFamilies\.
				m_sMapPath += @"\Deployment Files\ProductFamilies\";
			}

			if(result.IsSuccess)
			{
				result = PopulateProductFamiliesRootNode();
			}
			return result;
		}

		protected Result PopulateProductFamiliesRootNode()
		{			
			Result result = Result.Success;
			StringCollection productFamilies = null;
			if(result.IsSuccess)
			{
				IProductFamilyCollection ipfc = 
					(IProductFamilyCollection)CompList.GetByID("ProductFamilyCollection");
			}

			if(result.IsSuccess)
			{
				result = GetProductFamilies(out productFamilies);
			}

			if(result.IsSuccess)
			{
				foreach(string productFamily in productFamilies)
				{
					// The folder name is passed as both arguments, so the node ids that
					// UpdateDefinitions later reads from SelectedNodeIds are the folder names
					// themselves.
					TreeNodeWeb productFamilyNode = new TreeNodeWeb(productFamily, productFamily);                        
					// Product family nodes are leaves and offer nothing to expand.
					productFamilyNode.MightHaveChildren = false;
					result = Page.AddCommand(new CmdAddRootTreeNode(
						"treeProductFamily", productFamilyNode));

					// Adding stops at the first failed command, and that failure is returned.
					if(result.HasFailed)
					{
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		///     Sets the default values for the view fields.
		/// </summary>
		/// <returns>A success/failure result.</returns>
		///
		/// <remarks>
		///     This is called after the initial load and after the save event
		///     to reset the default values into the controls.
		/// </remarks>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();
			return result;
		}

		#region State Management Methods

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			m_sMapPath = (string)this.GetStateValue("m_sMapPath");
			return result;
		}


		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			this.SaveStateValue("m_sMapPath", m_sMapPath);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("m_sMapPath");
		}


		#endregion


		#endregion

		#region Applet Methods

		public Result RunDefinitionUpdate()
		{
			return UpdateDefinitions();
		}

		private Result UpdateDefinitions()
		{
			Result result = Result.Success;
			int oLogKey = 0;
			MDInstaller installer = new MDInstaller();
			
			// Locking system for multi user network
			result = installer.Lock(this.CurrentUser.UserName, this.CurrentUser.GetProvider());
			// The import below runs only if Lock succeeded. The selected ids are still read either
			// way.
			try
			{
				string sPlatformVendor = this.CurrentUser.GetProvider().PlatformVendor;

				TreeSelectionState treeState	= 
					this.GetControlValue("treeProductFamily")	as TreeSelectionState;

				// Copies the selected node ids, which are folder names, into the list the import
				// takes.
				ArrayList productFamilies			= new ArrayList(treeState.SelectedNodeIds.Count);
				foreach(string selectedNodeId in treeState.SelectedNodeIds)
				{
					productFamilies.Add(selectedNodeId);
				}

				if(result.IsSuccess)
				{
					// import things 
					DataSet dataSet = new DataSet();
					IStatusInformer statusInformer	= new WebStatusInformer();
					result = installer.ImportMetaData(null, this.CurrentUser.GetProvider(),
						productFamilies, statusInformer, true, false, dataSet);
				}

				if(result.IsSuccess)
				{
					// The log key is read only after a successful import; otherwise it stays 0.
					installer.GetStartingLogKey(out oLogKey);
				}
			}
			finally
			{
				// Unlocking runs even when reading the tree or importing throws.
				installer.UnLock(this.CurrentUser.GetProvider());
			}

			// This code is tested before IsSuccess, so an empty selection shows a message instead
			// of the log popup, and its result is returned unchanged.
			if(result.Code == MDInstaller.NoProductFamiliesCode)
			{
				OpenMessageBox("No product families have been selected. The installer will not "+
					"run unless there are product families to install.");
			}
			else if(result.IsSuccess)
			{
				result = CallChildApplet(DatabaseLogPopupAppletMoniker, null,
					new object[]{true, oLogKey});
			}

			return result;
		}

		private Result GetProductFamilies(out StringCollection oProductFamilies)
		{
			Result result = Result.Success;
			string[] arrProductFamilies = null;
			oProductFamilies = new StringCollection();
			// An exception from Directory.GetDirectories, such as for a missing folder, propagates
			// to the caller. The returned result itself is always Success.
			arrProductFamilies = Directory.GetDirectories(m_sMapPath);
			foreach(string productFamily in arrProductFamilies)
			{
				// Keeps only the last folder name, e.g. ...\ProductFamilies\Sales gives Sales.
				string sProductFamilyName =  Path.GetFileName(productFamily);
				oProductFamilies.Add(sProductFamilyName);
			}
			return result;
		}
		#endregion
	}

}
