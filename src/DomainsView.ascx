<%@ Control language="c#" Codebehind="DomainsView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.DomainsView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="DomainsGrid" runat="server" ContentBoundComponent="Domains" AddRuleId="OnNewDomain" DeleteRuleId="OnDeleteDomain" RowDoubleClickRuleId="OnEditDomain">
	<cc1:gridcolumn id="ColumnKeyColumn" runat="server" BoundProperty="Key" PrimaryKey="True" Visible="False"></cc1:gridcolumn>
	<cc1:gridcolumn id="gridColumn1" runat="server" BoundProperty="Name" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" BoundProperty="CommonID" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="CheckConstraintsColumn" runat="server" BoundProperty="CheckConstraints.Count" HeaderText="Check Constraints"></cc1:gridcolumn>
	<cc1:gridcolumn id="ColumnDescription" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="SqlTypeColumn" runat="server" BoundProperty="SqlType" HeaderText="SQL Type"></cc1:gridcolumn>
	<cc1:gridcolumn id="LengthColumn" runat="server" BoundProperty="Length" HeaderText="Length"></cc1:gridcolumn>
	<cc1:gridcolumn id="RequiredColumn" runat="server" BoundProperty="IsRequired" HeaderText="Required"></cc1:gridcolumn>
	<cc1:gridcolumn id="RemarksColumn" runat="server" BoundProperty="Remarks" HeaderText="Remarks"></cc1:gridcolumn>
	<cc1:gridcolumn id="DefaultValueColumn" runat="server" BoundProperty="DefaultValue" HeaderText="Default Value"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" BoundProperty="AddedBy" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddDateTimeColumn" runat="server" BoundProperty="AddedDateTime" HeaderText="Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedColumn" runat="server" BoundProperty="LastModifiedBy" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedDateTimeColumn" runat="server" BoundProperty="LastModifiedDateTime" HeaderText="Modified"></cc1:gridcolumn>
	<cc1:gridcolumn id="OldKeyColumn" runat="server" BoundProperty="OldV7Column" HeaderText="Old Key"></cc1:gridcolumn>
</cc1:grid>
