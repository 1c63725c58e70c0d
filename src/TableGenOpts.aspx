<%@ Page language="c#" Codebehind="TableGenOptsPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableGenOpts" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>

<html>
	<head>
		<title>Generation Options</title>
		<link rel="stylesheet" href="css/NewLook.css" />
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar1" runat="server"></cc1:NavigationBar>
			<cc1:CheckBox id="cbForce" runat="server" Text="Force (drop and re-create)"></cc1:CheckBox>
			<cc1:CheckBox id="cbIgnoreLock" runat="server" Text="Ignore lock"></cc1:CheckBox>
			<cc1:Button id="button1" runat="server" Text="Generate" ClickRuleId="OnGenerateTable"></cc1:Button>
			<cc1:Button id="button2" runat="server" PredefinedType="Cancel"></cc1:Button>
		</form>
	</body>
</html>
