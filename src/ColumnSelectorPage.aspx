<%@ Page language="c#" Codebehind="ColumnSelectorPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnSelectorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Select a Column</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="SelectButton" Text="Select" ToolTip="Select the column." ClickRuleId="OnSelectButtonClicked" Enabled="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="ColumnSelectorGroupBox" runat="server">
				<cc1:Label id="ColumnListLabel" runat="server"></cc1:Label>
				<cc1:Tree id="ColumnTree" runat="server" NodeDoubleClick="OnSelectButtonClicked"></cc1:Tree>
			</cc1:GroupBox>
		</form>
	</body>
</html>
