<%@ Page language="c#" Codebehind="ProductFamilySelectorPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ProductFamilySelectorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Select a Product Family</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="SelectButton" Text="Select" ToolTip="Select the chosen product family." ClickRuleId="OnSelectButtonClicked" Enabled="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Add" ToolTip="Add a product family." ClickRuleId="OnAddProductFamily"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without selecting." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="ProductFamilySelectorGroupBox" runat="server">
				<cc1:Tree id="MetaDataTree" runat="server" LocalizeText="False"></cc1:Tree>
			</cc1:GroupBox>
		</form>
	</body>
</html>
