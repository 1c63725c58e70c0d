<%@ Page language="c#" Codebehind="EnumCollectionSelectorPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.EnumCollectionSelectorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Select an Enum Collection</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="SelectButton" Text="Select" ToolTip="Select the enum collection." ClickRuleId="OnSelectButtonClicked" Enabled="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="EnumCollectionSelectorGroupBox" runat="server">
				<cc1:Label id="EnumCollectionListLabel" runat="server">Enum Collections</cc1:Label>
				<cc1:Tree id="EnumCollectionTree" runat="server" NodeDoubleClick="OnSelectButtonClicked"></cc1:Tree>
			</cc1:GroupBox>
		</form>
	</body>
</html>
