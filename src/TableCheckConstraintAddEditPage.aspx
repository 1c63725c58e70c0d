<%@ Page language="c#" Codebehind="TableCheckConstraintAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableCheckConstraintAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Table Check Constraint</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the check constraint." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="TableCheckConstraint.Description"></cc1:EditBox>
			<cc1:EditBox id="TableEditBox" runat="server" Caption="Table" Read_only="True" BoundProperty="Table.Name"></cc1:EditBox>
			<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="TableCheckConstraint.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
			<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="TableCheckConstraint.CommonID"></cc1:EditBox>
			<cc1:EditBox id="StatementEditBox" runat="server" Caption="Statement" Required="True" MaxLines="4" MinLines="4" BoundProperty="TableCheckConstraint.CheckStatement"></cc1:EditBox>
		</form>
	</body>
</html>
