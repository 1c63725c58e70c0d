/*
 * Opens the ChangeForeignKeyColType page in a 400 by 400 modal window titled from DialogTitle, and
 * closes it again when the user answers Yes or No. The page path is built from PagePath in
 * PageUrl.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	public class ChangeForeignKeyColTypeApplet : Welririx.UI.Web.ChildVisualApplet
	{
		private const string DialogTitle = "Change Foreign Key Column Type";
		private const int WindowWidth = 400;
		private const int WindowHeight = 400;

		public override Result InitView()
		{
			Result result = Result.Success;
			result = result + OpenModalWindow( PageUrl, WindowWidth, WindowHeight, DialogTitle );
			return result;
		}

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ChangeForeignKeyColType.aspx";
			}
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if ( result.HasFailed )
				return result;

			return result;
		}

		public Result OnYesClicked()
		{
			Result result = Result.Success;
			// This call differs from OnNoClicked only in its second argument, true here and false
			// there, which is what separates the Yes outcome from the No outcome.
			result = CloseModalView( true, true );
			return  result;
		}

		public Result OnNoClicked()
		{
			Result result = Result.Success;
			result = CloseModalView( true, false );
			return  result;
		}
	}
}
