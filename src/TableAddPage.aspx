<%@ Page language="c#" Codebehind="TableAddPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableAddPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Add Table Definition</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the table." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without saving." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="TableGroupBox" runat="server">
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" MaxLength="30" BoundProperty="Table.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" Required="True" MaxLength="30" BoundProperty="Table.CommonID"></cc1:EditBox>
				<cc1:DropDownBox id="TypeDropDownBox" runat="server" Caption="Type" BoundProperty="Table.Type" ChangeRuleId="OnTableTypeChanged"></cc1:DropDownBox>
				<cc1:EditBox id="DescriptionBox" runat="server" Caption="Description" MaxLength="256" BoundProperty="Table.Description"></cc1:EditBox>
				<cc1:EditBox id="RemarksBox" runat="server" Caption="Remarks" MaxLines="4" MinLines="4" MaxLength="1024" BoundProperty="Table.Remarks"></cc1:EditBox>
				<cc1:CheckBox id="NullRecCheckBox" runat="server" Text="Has a null record" BoundProperty="Table.HasANullRec"></cc1:CheckBox>
			</cc1:GroupBox>
			<cc1:GroupBox id="WelririxDevelopmentGroupBox" runat="server" Caption="Development">
				<cc1:CheckBox id="DeploymentCheckBox" runat="server" Text="Deployed"></cc1:CheckBox>
				<cc1:CheckBox id="RequiresLicenseCheckBox" runat="server" Text="Requires licence"></cc1:CheckBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
