<%@ Page language="c#" Codebehind="FiltersAddRole.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaDataApplet.FiltersAddRole" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>FiltersAddRole</title>
		<link rel="stylesheet" href="../../../css/NewLook.css" />
	</head>
	<body>
		
		<form id="form1" method="post" runat="server">
			<cc1:navigationbar id="NavigationBar1" runat="server">
				<cc1:NavigationItem Text="Ok" ToolTip="Save changes and return to the edit filter popup." ClickRuleId="OnAddClicked"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes and return to the edit filter popup." ClickRuleId="OnCancelClicked"></cc1:NavigationItem>
			</cc1:navigationbar>
			<cc1:Tree id="Tree2" runat="server" NodeDoubleClick="OnAddClicked" LocalizeText="False" XmlFile="Applets/MetaData/FiltersAddRole.xml"></cc1:Tree>
		</form>
	</body>
</html>
