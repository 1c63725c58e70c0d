using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using Welririx.Core.Data;


namespace Welririx.MetaData
{
	public class TableGenOpts : Page
	{
		// Declare protected variables here to match the names used in the the associated 
		// aspx file. These declarations are used to map ClientSide references to the 
		// UI elements with serverside definitions.
		 protected NavigationBar NavigationBar1;
		 /// <summary>
		 /// These fields are bound by name to controls declared in the aspx markup, so renaming one
		 /// breaks that binding.
		 /// </summary>
		 protected Button button1;
		 protected Button button2;
		 protected Button button3;


        /// <summary>
        /// The applet reads this box and cbForce by ID through GetControlValue, so their IDs must
        /// stay "cbIgnoreLock" and "cbForce".
        /// </summary>
        protected CheckBox cbIgnoreLock;
		protected CheckBox cbForce;
        
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		#region Web Form Designer generated code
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
            HeaderTitle = "Table Generation";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// This Property provides a means to access the control that allows the 
		/// user to ignore an existing lock during generation.
		/// </summary>
        internal CheckBox IgnoreLockControl
        {
            // The applet hides this box when the selected node stands for a single table, because
            // the lock override only applies to family generation.
            get { return cbIgnoreLock; }
        }

	}
}
