<%@ Page language="c#" Codebehind="CloneTablePage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.CloneTablePage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Clone A Table</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Clone" ToolTip="Clone the table." ClickRuleId="OnCloneTable"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without cloning." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="CloneTableGroupBox" runat="server">
				<cc1:EditBox id="ebInitialTableName" runat="server" Caption="Table" Read_only="True"></cc1:EditBox>
				<cc1:EditBox id="ebClonedName" runat="server" Caption="New name" Required="True" MaxLength="30"></cc1:EditBox>
				<cc1:DropDownBox id="FamilyDropDownBox" runat="server" Caption="Product family" Required="True" BoundProperty="NewTable.ProductFamily.ProductFamilyKey" ChangeRuleId="OnValueChanged"></cc1:DropDownBox>
				<cc1:EditBox id="ebCommonID" runat="server" Caption="Common ID" Required="True" MaxLength="30" BoundProperty="NewTable.CommonID" ChangeRuleId="OnValueChanged"></cc1:EditBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
