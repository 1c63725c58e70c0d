<%@ Page language="c#" Codebehind="TableSelectorPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableSelectorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Select a Table</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="SelectButton" Text="Select" ToolTip="Select the table." ClickRuleId="OnSelectButtonClicked" Enabled="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without selecting." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="TableSelectorGroupBox" runat="server">
				<cc1:Tree id="TableTree" runat="server" NodeDoubleClick="OnSelectButtonClicked"></cc1:Tree>
			</cc1:GroupBox>
		</form>
	</body>
</html>
