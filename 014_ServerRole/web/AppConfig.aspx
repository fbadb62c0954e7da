<%@ Page Title="App Configuration" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.AppConfig" %>
<asp:Content ID="AppConfigHead" ContentPlaceHolderID="HeadContent" runat="server">
    <style type="text/css">
        .checkBoxButton, .checkBoxButtonClicked { display: inline-block; width: 14px; height: 14px; border: 1px solid #555; text-align: center; line-height: 14px; text-decoration: none; }
    </style>
    <script type="text/javascript">
        // The dialogs the code-behind registers as start-up scripts.
        function findControl(id) {
            return document.getElementById(id) || document.querySelector('[id$="_' + id + '"]');
        }
        function ShowMessage(sender, title, message) {
            window.alert(title + '\n\n' + message);
        }
        // Disabling an app version: CustomerPortal.aspx disables the version kept in the session; cancel checks the box again.
        function DeleteConfirmDialog(sender, title, message, checkBoxId) {
            if (window.confirm(title + '\n\n' + message)) {
                window.location.href = 'CustomerPortal.aspx?command=disableAppConfig';
            } else {
                var checkBox = findControl(checkBoxId);
                if (checkBox) checkBox.checked = true;
            }
        }
        // Enabling another minor version: CustomerPortal.aspx switches to it; cancel unchecks the box again.
        function UpgradeConfirmDialog(sender, title, message, checkBoxId, otherCheckBoxId, url) {
            if (window.confirm(title + '\n\n' + message)) {
                window.location.href = url;
            } else {
                var checkBox = findControl(checkBoxId);
                if (checkBox) checkBox.checked = false;
            }
        }
    </script>
</asp:Content>
<asp:Content ID="AppConfigMain" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <asp:ScriptManager ID="ScriptManager" runat="server" />
    <h2>App Configuration for system <asp:Label ID="lblConfigureSystem" runat="server" /></h2>
    <asp:Label ID="tmp" runat="server" />
    <p class="failureNotification"><asp:Literal ID="FailureText" runat="server" /></p>

    <h3>Applications</h3>
    <asp:PlaceHolder ID="AppPlaceHolder" runat="server" />
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" CausesValidation="false" />

    <h3>Device Approval</h3>
    <asp:CheckBox ID="DeviceApprovalCheckBox" runat="server" Text="Use device approval" AutoPostBack="true" OnCheckedChanged="OnCheckedChangedMethod" />
    <asp:Panel ID="PanelInstanceAppApprovalConfiguration" runat="server">
        <asp:HyperLink ID="deviceRegisterLink" runat="server" />
        <asp:GridView ID="GridViewInstanceAppApprovalConfiguration" runat="server" DataSourceID="InstanceAppApprovalConfiguration"
            AutoGenerateColumns="false" CssClass="tableData" OnRowDataBound="GridViewInstanceAppApprovalConfiguration_RowDataBound"
            OnRowCommand="GridViewInstanceAppApprovalConfiguration_RowCommand">
            <Columns>
                <asp:ButtonField ButtonType="Link" CommandName="CHECK" Text="&#10003;" HeaderText="Approval Required" />
                <asp:BoundField DataField="approval_required" HeaderText="approval_required" />
                <asp:BoundField DataField="service_instance_id" HeaderText="service_instance_id" />
                <asp:BoundField DataField="app_name" HeaderText="Application" />
            </Columns>
        </asp:GridView>
        <asp:ObjectDataSource ID="InstanceAppApprovalConfiguration" runat="server"
            TypeName="Weltador.TouchApps.OnPremise.ServerRole.DataSourceUtil" SelectMethod="Select">
            <SelectParameters>
                <asp:QueryStringParameter Name="systemID" QueryStringField="system_id" Type="String" />
            </SelectParameters>
        </asp:ObjectDataSource>
    </asp:Panel>

    <h3>Authentication Blocking</h3>
    <asp:Panel ID="PanelAuthenticationBlockInfo" runat="server">
        <asp:CheckBox ID="cbAuthenticationBlockEnabled" runat="server" Text="Block users after failed sign-ins" AutoPostBack="true"
            OnCheckedChanged="cbAuthenticationBlockEnabled_CheckedChanged" />
        <table>
            <tr>
                <td>Failed attempts before blocking</td>
                <td><asp:TextBox ID="tbAuthenticationBlockThreshold" runat="server" />
                    <asp:CustomValidator ID="validatorAuthBlockThreshold" runat="server" ControlToValidate="tbAuthenticationBlockThreshold"
                        ValidateEmptyText="true" EnableClientScript="false" OnServerValidate="validatorAuthBlockParam_Validate"
                        ErrorMessage="Enter a whole number greater than 0." Display="Dynamic" /></td>
            </tr>
            <tr>
                <td>Block duration (seconds)</td>
                <td><asp:TextBox ID="tbAuthenticationBlockDuration" runat="server" />
                    <asp:CustomValidator ID="validatorAuthBlockDuration" runat="server" ControlToValidate="tbAuthenticationBlockDuration"
                        ValidateEmptyText="true" EnableClientScript="false" OnServerValidate="validatorAuthBlockParam_Validate"
                        ErrorMessage="Enter a whole number greater than 0." Display="Dynamic" /></td>
            </tr>
        </table>
        <asp:Button ID="btnUpdateAuthBlockSettings" runat="server" Text="Update" OnClick="btnUpdateAuthBlockSettings_Click" />
        <asp:Panel ID="PanelBlockedUsersTable" runat="server">
            <h4>Blocked users</h4>
            <asp:PlaceHolder ID="AuthenticationBlockPlaceholder" runat="server" />
            <asp:LinkButton ID="lbUnblockAll" runat="server" Text="Unblock all" OnClick="lbUnblockAll_Click" CausesValidation="false" />
        </asp:Panel>
    </asp:Panel>
</asp:Content>
