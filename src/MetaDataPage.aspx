<%@ Page language="c#" Codebehind="MetaDataPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.MetaDataPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Schema Manager</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="AddProductFamilyButton" Text="Add Product Family" ToolTip="Add a product family." ClickRuleId="OnAddProductFamily"></cc1:NavigationItem>
				<cc1:NavigationItem ID="AddChildProductFamilyButton" Text="Add Child Family" ToolTip="Add a child family to the chosen family." ClickRuleId="OnAddChildProductFamily"></cc1:NavigationItem>
				<cc1:NavigationItem ID="AddTableButton" Text="Add Table" ToolTip="Add a table to the chosen family." ClickRuleId="OnAddTable"></cc1:NavigationItem>
				<cc1:NavigationItem ID="CloneTableButton" Text="Clone Table" ToolTip="Clone the chosen table." ClickRuleId="OnCloneTable"></cc1:NavigationItem>
				<cc1:NavigationItem ID="GenerateButton" Text="Generate" ToolTip="Generate the database objects of the chosen table or family." ClickRuleId="OnGenerate"></cc1:NavigationItem>
				<cc1:NavigationItem ID="SaveButton" Text="Save" ToolTip="Save the changes." ClickRuleId="OnSave"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:Splitter id="Splitter1" runat="server">
				<cc1:GroupBox id="GroupBox1" runat="server">
					<cc1:Tree id="MetaDataTree" runat="server" LocalizeText="False"></cc1:Tree>
				</cc1:GroupBox>
				<cc1:GroupBox id="GroupBox2" runat="server">
					<cc1:UserControlContainer id="MetaDataView" runat="server"></cc1:UserControlContainer>
				</cc1:GroupBox>
			</cc1:Splitter>
		</form>
	</body>
</html>
