<%@ Page language="c#" Codebehind="ChangeForeignKeyColTypeApplet.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ChangeForeignKeyColType" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Change Foreign Key Column Type</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:Label id="lblMessage" runat="server">The foreign key columns must have the same sql type as the columns they refer to. Change the foreign key columns to the referenced columns' type?</cc1:Label>
			<cc1:Button id="btnYes" runat="server" Text="Yes" ClickRuleId="OnYesClicked"></cc1:Button>
			<cc1:Button id="btnNo" runat="server" Text="No" ClickRuleId="OnNoClicked"></cc1:Button>
		</form>
	</body>
</html>
