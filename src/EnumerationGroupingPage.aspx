<%@ Page language="c#" Codebehind="EnumerationGroupingPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.EnumerationGroupingPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Enumeration Collection</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="Description"></cc1:EditBox>
			<cc1:GroupBox id="EnumerationGroupingPropertiesGroupBox" runat="server">
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="Name"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" Required="True" BoundProperty="CommonID"></cc1:EditBox>
			</cc1:GroupBox>
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save Enumeration Collection" ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel edit" ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
		</form>
	</body>
</html>
