<%@ Page language="c#" Codebehind="DomainAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.DomainAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Domain</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the domain." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="OnClose"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="DomainPropertiesGroupBox" runat="server" Caption="Domain Properties">
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="Domain.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="Domain.CommonID"></cc1:EditBox>
				<cc1:DropDownBox id="SqlTypeDropDownBox" runat="server" Caption="SQL Type" BoundProperty="Domain.SqlType" ChangeRuleId="OnSqlTypeSelected"></cc1:DropDownBox>
				<cc1:EditBox id="LengthEditBox" runat="server" Caption="Length" BoundProperty="Domain.Length"></cc1:EditBox>
				<cc1:Label id="lbPrecsion" runat="server">Precision and scale:</cc1:Label>
				<cc1:EditBox id="DataPrecisionEditBox" runat="server" Caption="Precision" BoundProperty="Domain.DataPrecision"></cc1:EditBox>
				<cc1:EditBox id="DataScaleEditBox" runat="server" Caption="Scale" BoundProperty="Domain.DataScale"></cc1:EditBox>
				<cc1:EditBox id="DefaultValueEditBox" runat="server" Caption="Default Value" BoundProperty="Domain.DefaultValue"></cc1:EditBox>
				<cc1:CheckBox id="RequiredCheckBox" runat="server" Text="Required" BoundProperty="Domain.IsRequired"></cc1:CheckBox>
				<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="Domain.Description"></cc1:EditBox>
				<cc1:EditBox id="RemarksEditBox" runat="server" Caption="Remarks" MaxLines="3" MinLines="3" BoundProperty="Domain.Remarks"></cc1:EditBox>
			</cc1:GroupBox>
			<cc1:GroupBox id="DisplayPropertiesGroupBox" runat="server" Caption="Display Properties">
				<cc1:EditBox id="ShortTitleEditBox" runat="server" Caption="Short Title"></cc1:EditBox>
				<cc1:EditBox id="LongTitleEditBox" runat="server" Caption="Long Title"></cc1:EditBox>
				<cc1:EditBox id="DisplayDescriptionEditBox" runat="server" Caption="Description"></cc1:EditBox>
				<cc1:EditBox id="CriteriaSearchOrderEditBox" runat="server" Caption="Criteria Search Order"></cc1:EditBox>
				<cc1:EditBox id="GridSearchOrderEditBox" runat="server" Caption="Grid Search Order"></cc1:EditBox>
			</cc1:GroupBox>
			<cc1:grid id="CheckConstraintsGrid" runat="server" ContentBoundComponent="Domain.CheckConstraints" PrimaryKey="Key" AddRuleId="OnNewCheckConstraint" DeleteRuleId="OnDeleteCheckConstraint" RowDoubleClickRuleId="OnEditCheckConstraint">
				<cc1:gridcolumn id="CommonIDColumn" runat="server" BoundProperty="CommonID" HeaderText="Common ID"></cc1:gridcolumn>
				<cc1:gridcolumn id="descriptionColumn" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
				<cc1:gridcolumn id="EnumCollectionColumn" runat="server" BoundProperty="EnumerationGrouping.Name" HeaderText="Enum Collection"></cc1:gridcolumn>
				<cc1:gridcolumn id="AddedByColumn" runat="server" BoundProperty="AddedBy" HeaderText="Added By"></cc1:gridcolumn>
				<cc1:gridcolumn id="DateAddedColumn" runat="server" BoundProperty="AddedDateTime" HeaderText="Added"></cc1:gridcolumn>
				<cc1:gridcolumn id="ModifiedByColumn" runat="server" BoundProperty="LastModifiedBy" HeaderText="Modified By"></cc1:gridcolumn>
				<cc1:gridcolumn id="ModifiedDateTimeColumn" runat="server" BoundProperty="LastModifiedDateTime" HeaderText="Modified"></cc1:gridcolumn>
			</cc1:grid>
		</form>
	</body>
</html>
