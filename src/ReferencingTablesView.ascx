<%@ Control language="c#" Codebehind="ReferencingTablesView.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ReferencingTablesView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="Grid" runat="server" ContentBoundComponent="ReferencingTables" PrimaryKey="Key" CanDelete="False">
	<cc1:gridcolumn id="ColumnKeyColumn" runat="server" BoundProperty="Key" Visible="False" HeaderText="Key"></cc1:gridcolumn>
	<cc1:gridcolumn id="gridColumn1" runat="server" BoundProperty="Name" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" BoundProperty="CommonID" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="ColumnDescription" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="SqlTypeColumn" runat="server" BoundProperty="Type" HeaderText="Type"></cc1:gridcolumn>
	<cc1:gridcolumn id="NullRecordColumn" runat="server" BoundProperty="HasANullRec" HeaderText="Null Record"></cc1:gridcolumn>
	<cc1:gridcolumn id="RemarksColumn" runat="server" BoundProperty="Remarks" HeaderText="Remarks"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" BoundProperty="AddedBy" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddDateTimeColumn" runat="server" BoundProperty="AddedDateTime" HeaderText="Date Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedColumn" runat="server" BoundProperty="LastModifiedBy" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedDateTimeColumn" runat="server" BoundProperty="LastModifiedDateTime" HeaderText="Date Modified"></cc1:gridcolumn>
</cc1:grid>
