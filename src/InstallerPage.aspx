<%@ Page language="c#" Codebehind="InstallerPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.InstallerPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Import MetaData</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="InstallerApplet" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar1" runat="server"></cc1:NavigationBar>
			<cc1:GroupBox id="GroupBox2" runat="server" Caption="Product families">
				<cc1:Tree id="treeProductFamily" runat="server" MultiSelect="True" SelectionChangeRuleId="" LocalizeText="False"></cc1:Tree>
			</cc1:GroupBox>
			<cc1:Button id="btnUpdateMD" runat="server" Text="Update" ClickRuleId="RunDefinitionUpdate"></cc1:Button>
		</form>
	</body>
</html>
