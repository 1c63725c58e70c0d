<%@ Control language="c#" Codebehind="EnumerationManagerView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.EnumerationManagerView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:Tree id="EnumerationManagerTree" runat="server" SelectionChangeRuleId="" NodeExpandRuleId="PopulateNodeChildren"></cc1:Tree>
