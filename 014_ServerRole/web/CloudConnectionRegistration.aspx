<%@ Page Title="Cloud Connection" Language="C#" MasterPageFile="~/JalreLio.Master" AutoEventWireup="true" Inherits="Weltador.TouchApps.OnPremise.ServerRole.CloudConnectionRegistration" %>
<asp:Content ID="HeadScripts" ContentPlaceHolderID="HeadContent" runat="server">
    <script type="text/javascript">
        // The dialogs the code-behind registers as start-up scripts.
        function OkDialog(sender, title, message, okUrl) {
            window.alert(title + '\n\n' + message);
            if (okUrl) window.location.href = okUrl;
        }
        function UnregisterConfirmDialog(sender, title, message, okUrl) {
            if (window.confirm(title + '\n\n' + message)) window.location.href = okUrl;
        }
    </script>
</asp:Content>
<asp:Content ID="MainContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h3>WELTADOR Cloud Connection</h3>
    <asp:Table ID="TableRegistered" runat="server">
        <asp:TableRow ID="TableRow1" runat="server">
            <asp:TableCell><asp:Label ID="LabelRegistrationStatus" runat="server" /></asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Table ID="TableRegistration" runat="server">
        <asp:TableRow>
            <asp:TableCell>System</asp:TableCell>
            <asp:TableCell><asp:DropDownList ID="DropDownListSystems" runat="server" DataTextField="cloud_installation_id" /></asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Button ID="ButtonRegister" runat="server" Text="Register" OnClick="ButtonRegister_Click" />
    <asp:Button ID="ButtonUnregister" runat="server" Text="Unregister" OnClick="ButtonUnRegister_Click" />
</asp:Content>
