<%@ Page Title="App Download" Language="C#" MasterPageFile="~/JalreLio.Master" AutoEventWireup="true" Inherits="Weltador.TouchApps.OnPremise.ServerRole.AppResourceDownload" %>
<asp:Content ID="HeadScripts" ContentPlaceHolderID="HeadContent" runat="server">
    <script type="text/javascript">
        // The dialog the code-behind registers as start-up script.
        function OkDialog(sender, title, message, okUrl) {
            window.alert(title + '\n\n' + message);
            if (okUrl) window.location.href = okUrl;
        }
    </script>
</asp:Content>
<asp:Content ID="MainContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h3><asp:Literal ID="Literal1" runat="server" Text="Download apps from the WELTADOR Cloud" /></h3>
    <p>Cloud connection: <asp:Label ID="LabelRegistrationStatus" runat="server" />
        <asp:LinkButton ID="LinkButton1" runat="server" Text="Refresh" CausesValidation="false" /></p>
    <p>
        <asp:RadioButton ID="rbLatest" runat="server" GroupName="Versions" Text="Latest versions" Checked="true" AutoPostBack="true" />
        <asp:RadioButton ID="rbAll" runat="server" GroupName="Versions" Text="All versions" AutoPostBack="true" />
    </p>
    <asp:PlaceHolder ID="AppVersionsPlaceHolder" runat="server" />
    <p><asp:CheckBox ID="CheckBoxShowLocalizations" runat="server" Text="Languages" Checked="true" Enabled="false" /></p>
    <asp:PlaceHolder ID="AppLocalizationsPlaceHolder" runat="server" />
    <p><asp:Label ID="LabelRestartInfo" runat="server" Text="Downloaded languages are used after the server restarts." Visible="false" /></p>
    <asp:Button ID="ButtonDownload" runat="server" Text="Download" OnClick="ButtonDownload_Click" />
</asp:Content>
