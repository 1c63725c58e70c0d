<%@ Language="C#" CodeBehind="EnumerationValuePage.aspx.cs" Inherits="Welririx.MetaData.EnumerationValuePage" %>

<%@ Register Assembly="ServerControls" Namespace="Welririx.UI.Web.Controls" TagPrefix="cc1" %>
<html>
<head id="Head1" runat="server">
    <title></title>
    <link rel="stylesheet" href="../../css/NewLook.css" />

    <script language="javascript" type="text/javascript">
        function Page_Load() { PageMethods.SetFirstFocus('<%=DescriptionEditBox.ClientID %>'); }
    </script>

</head>
<body>
    <form id="Form1" method="post" runat="server">
        <div>
            <cc1:EditBox runat="server" ID="DescriptionEditBox" Caption="Description" BoundProperty="Description"></cc1:EditBox>
            <cc1:GroupBox ID="EnumerationGroupingPropertiesGroupBox" runat="server">
                <cc1:EditBox ID="CommonIDEditBox" Caption="Common ID" BoundProperty="CommonID" Required="True" runat="server">
                </cc1:EditBox>
                <cc1:EditBox ID="EnumerationGroupingEditBox" Caption="Enumeration Grouping" BoundProperty="EnumerationGrouping.Description" Read_only="True" runat="server">
                </cc1:EditBox>
                <cc1:EditBox ID="EnumerationValueEditBox" Caption="Value" BoundProperty="EnumItemVal" Required="True" runat="server">
                </cc1:EditBox>
            </cc1:GroupBox>
            <cc1:NavigationBar ID="NavigationBar" runat="server">
                <cc1:NavigationItem Text="Save" ClickRuleId="SaveData" ToolTip="Save Enumeration Value"></cc1:NavigationItem>
                <cc1:NavigationItem Text="Cancel" ClickRuleId="DefaultCancelRule" ToolTip="Cancel edit"></cc1:NavigationItem>
            </cc1:NavigationBar>
        </div>
    </form>

    <script language="javascript" type="text/javascript">

  Page_Load();
 
    </script></body>
</html>
