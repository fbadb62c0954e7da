<%@ Page Title="System" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.ServiceInstanceDetail" %>
<asp:Content ID="ServiceInstanceDetailContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <asp:ScriptManager runat="server" />
    <h2>System <asp:Literal ID="ltrlInstId" runat="server" /></h2>
    <table class="details">
        <tr>
            <td><asp:Label ID="lblSystemID" runat="server" AssociatedControlID="TextBoxSystemID">System ID:</asp:Label></td>
            <td><asp:TextBox ID="TextBoxSystemID" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator9" runat="server" ControlToValidate="TextBoxSystemID" ErrorMessage="System ID is required." Text="*" EnableClientScript="false" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelStatus" runat="server" AssociatedControlID="TextBoxStatus">Status:</asp:Label></td>
            <td><asp:TextBox ID="TextBoxStatus" runat="server" ReadOnly="true" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblWeltadorInstallationID" runat="server" AssociatedControlID="TextBoxWeltadorInstallationID">Installation ID:</asp:Label></td>
            <td><asp:TextBox ID="TextBoxWeltadorInstallationID" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator11" runat="server" ControlToValidate="TextBoxWeltadorInstallationID" ErrorMessage="Installation ID is required." Text="*" EnableClientScript="false" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblEnvironmentType" runat="server" AssociatedControlID="ListEnvType">Environment:</asp:Label></td>
            <td><asp:DropDownList ID="ListEnvType" runat="server">
                    <asp:ListItem Text="Production" Value="0" />
                    <asp:ListItem Text="Test" Value="1" />
                </asp:DropDownList></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelIfsappVersion" runat="server" AssociatedControlID="DropDownListApplicationsVersion">ERP Version:</asp:Label></td>
            <td><asp:DropDownList ID="DropDownListApplicationsVersion" runat="server" AutoPostBack="true" CausesValidation="false"
                    OnSelectedIndexChanged="DropDownListApplicationsVersion_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelApplicationServerURL" runat="server" AssociatedControlID="TextBoxApplicationServerURL">ERP Server URL:</asp:Label></td>
            <td><asp:TextBox ID="TextBoxApplicationServerURL" runat="server" />
                <asp:Button ID="Button3" runat="server" Text="Ping" CausesValidation="false" OnClick="ButtonPingApplicationServer_Click" />
                <asp:Label ID="lblPingMessage" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblUser" runat="server" AssociatedControlID="txtUser">ERP User:</asp:Label></td>
            <td><asp:TextBox ID="txtUser" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblPassword" runat="server" AssociatedControlID="txtPassword">ERP Password:</asp:Label></td>
            <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                <asp:Label ID="lblPasswordInfo" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btnAddSvcInstance" runat="server" Text="Save" OnClick="btnAddSvcInstance_Click" />
    <asp:Button ID="ButtonCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="ButtonCancel_Click" />
    <script type="text/javascript">
        // The message the code sends (URL-encoded), then on to the address when one is given.
        function OkDialog(sender, title, message, url) {
            alert(title + "\n\n" + decodeURIComponent(message.replace(/\+/g, " ")));
            if (url) {
                location.href = url;
            }
        }
    </script>
</asp:Content>
