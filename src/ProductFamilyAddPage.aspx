<%@ Page language="c#" Codebehind="ProductFamilyAddPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ProductFamilyAddPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Add Product Family</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the product family." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without saving." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="GroupBox1" runat="server">
				<cc1:EditBox id="ProductFamilyName" runat="server" Caption="Name" Required="True" BoundProperty="ProductFamily.Name"></cc1:EditBox>
				<cc1:EditBox id="ProductFamilyOwner" runat="server" Caption="Owner" BoundProperty="ProductFamily.Owner"></cc1:EditBox>
				<cc1:EditBox id="SystemLicenseEditBox" runat="server" Caption="System Licenses" BoundProperty="ProductFamily.SystemLicenseValue" HasPopupButton="True" PopupRuleId="OnSystemLicensePopup"></cc1:EditBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
