<%@ Page language="c#" Codebehind="ColumnAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Column</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem ID="btnSave" Text="Save" ToolTip="Save the column." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem ID="btnCancel" Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
				<cc1:NavigationItem ID="btnClose" Text="Close" ToolTip="Close." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="ColumnPropertiesGroupBox" runat="server" Caption="Column Properties">
				<cc1:DropDownBox id="DomainDropDownBox" runat="server" Caption="Domain" ContentBoundComponent="Domains" ChangeRuleId="OnDomainSelected"></cc1:DropDownBox>
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="Column.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="Column.CommonID"></cc1:EditBox>
				<cc1:DropDownBox id="SqlTypeDropDownBox" runat="server" Caption="SQL Type" BoundProperty="Column.SqlType" ChangeRuleId="OnSqlTypeSelected"></cc1:DropDownBox>
				<cc1:EditBox id="LengthEditBox" runat="server" Caption="Length" BoundProperty="Column.Length"></cc1:EditBox>
				<cc1:Label id="lbPrecsion" runat="server">Precision and scale:</cc1:Label>
				<cc1:EditBox id="DataPrecisionEditBox" runat="server" Caption="Precision" BoundProperty="Column.DataPrecision"></cc1:EditBox>
				<cc1:EditBox id="DataScaleEditBox" runat="server" Caption="Scale" BoundProperty="Column.DataScale"></cc1:EditBox>
				<cc1:EditBox id="DefaultValueEditBox" runat="server" Caption="Default Value" BoundProperty="Column.DefaultValue"></cc1:EditBox>
				<cc1:CheckBox id="RequiredCheckBox" runat="server" Text="Required" BoundProperty="Column.IsRequired"></cc1:CheckBox>
				<cc1:CheckBox id="NullableCheckBox" runat="server" Text="Database accepts nulls" BoundProperty="Column.IsNullable"></cc1:CheckBox>
				<cc1:CheckBox id="DeploymentCheckBox" runat="server" Text="Ready for deployment" BoundProperty="Column.ReadyForDeployment"></cc1:CheckBox>
				<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="Column.Description"></cc1:EditBox>
				<cc1:EditBox id="RemarksEditBox" runat="server" Caption="Remarks" MaxLines="3" MinLines="3" BoundProperty="Column.Remarks"></cc1:EditBox>
			</cc1:GroupBox>
			<cc1:GroupBox id="DisplayPropertiesGroupBox" runat="server" Caption="Display Properties">
				<cc1:EditBox id="ShortTitleEditBox" runat="server" Caption="Short Title"></cc1:EditBox>
				<cc1:EditBox id="LongTitleEditBox" runat="server" Caption="Long Title"></cc1:EditBox>
				<cc1:EditBox id="DisplayDescriptionEditBox" runat="server" Caption="Description"></cc1:EditBox>
				<cc1:EditBox id="CriteriaSearchOrderEditBox" runat="server" Caption="Criteria Search Order"></cc1:EditBox>
				<cc1:EditBox id="GridSearchOrderEditBox" runat="server" Caption="Grid Search Order"></cc1:EditBox>
			</cc1:GroupBox>
			<cc1:grid id="CheckConstraintsGrid" runat="server" ContentBoundComponent="Column.CheckConstraints" PrimaryKey="Key" AddRuleId="OnNewCheckConstraint" DeleteRuleId="OnDeleteCheckConstraint" RowDoubleClickRuleId="OnEditCheckConstraint">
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
