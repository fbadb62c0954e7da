<%@ Page Title="Customer Portal" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.CustomerPortal" %>
<asp:Content ID="CustomerPortalContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:Literal ID="Literal1" runat="server" />
    <div id="deviceApproval" runat="server" class="deviceApproval">
        <div id="deviceAlert" runat="server" class="deviceAlert"></div>
        <div id="pendingDeviceApproval" runat="server">
            <asp:GridView ID="GridViewDeviceRegister" runat="server" DataSourceID="InstanceAppDeviceRegister" AutoGenerateColumns="false"
                OnRowDataBound="GridViewDeviceRegister_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="service_instance_id" HeaderText="System" />
                    <asp:BoundField DataField="application_server_url" HeaderText="ERP Server URL" />
                </Columns>
            </asp:GridView>
            <asp:ObjectDataSource ID="InstanceAppDeviceRegister" runat="server" TypeName="Weltador.Cloud.AdminDb.ServiceInstanceDataSource" SelectMethod="SystemsHavingPendingDevices">
                <SelectParameters>
                    <asp:SessionParameter Name="service_order_id" SessionField="service_order_id" Type="Int32" />
                </SelectParameters>
            </asp:ObjectDataSource>
        </div>
    </div>

    <h2>Service Orders</h2>
    <asp:GridView ID="GridViewServiceOrders" runat="server" DataSourceID="ServiceOrderDataSource" AutoGenerateColumns="false"
        OnRowDataBound="GridViewServiceOrders_RowDataBound">
        <Columns>
            <asp:BoundField DataField="weltador_customer_id" HeaderText="Customer ID" />
            <asp:BoundField DataField="weltador_customer_name" HeaderText="Customer" />
            <asp:BoundField DataField="admin_contact_name" HeaderText="Administrator" />
            <asp:BoundField DataField="admin_contact_email" HeaderText="Administrator E-Mail" />
            <asp:BoundField DataField="service_order_status" HeaderText="Status" />
            <asp:BoundField DataField="valid_from" HeaderText="Valid From" DataFormatString="{0:d}" />
            <asp:BoundField DataField="valid_to" HeaderText="Valid To" DataFormatString="{0:d}" />
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="ServiceOrderDataSource" runat="server" TypeName="Weltador.Cloud.AdminDb.ServiceOrderDataSource" SelectMethod="Select" />

    <h2>Systems</h2>
    <asp:GridView ID="GridViewInstallData" runat="server" AutoGenerateColumns="false"
        OnRowCommand="GridViewInstallData_RowCommand" OnRowDataBound="GridViewInstallData_RowDataBound">
        <Columns>
            <asp:BoundField DataField="cloud_installation_id" SortExpression="cloud_installation_id" HeaderText="System ID" />
            <asp:BoundField DataField="weltador_installation_id" SortExpression="weltador_installation_id" HeaderText="Installation ID" />
            <asp:BoundField DataField="application_server_url" SortExpression="application_server_url" HeaderText="ERP Server URL" />
            <asp:BoundField DataField="uplink_ifsapp_version" SortExpression="uplink_ifsapp_version" HeaderText="ERP Version" />
            <asp:BoundField DataField="service_instance_status" SortExpression="service_instance_status" HeaderText="Status" />
            <asp:ButtonField CommandName="CONFIG" Text="Apps" />
            <asp:ButtonField CommandName="EDIT" Text="Edit" />
            <asp:ButtonField CommandName="REMOVE" Text="Remove" />
        </Columns>
    </asp:GridView>
    <asp:LinkButton ID="AddServiceInstance" runat="server" Text="Add System" OnClick="AddServiceInstance_Click" />
    | <a href="Downloads.aspx">Downloads</a>

    <div id="cloud_connection" runat="server" class="cloudConnection">
        <h2>WELTADOR Cloud Connection</h2>
        <asp:Label ID="LabelRegistrationStatus" runat="server" />
        <asp:LinkButton ID="ButtonRegister" runat="server" Text="Registration" OnClick="ButtonCloudConnectionRegistration_Click" />
        <div id="app_resource_download" runat="server">
            <asp:LinkButton ID="ButtonAppResourceDownload" runat="server" Text="App Resource Download" OnClick="ButtonAppResourceDownload_Click" />
        </div>
    </div>
    <script type="text/javascript">
        // The confirmation the REMOVE command of a system asks for: the removal is ServiceInstanceDetail's command.
        function ConfirmDialog(sender, title, message, url) {
            if (confirm(title + "\n\n" + message)) {
                location.href = url || "ServiceInstanceDetail.aspx?command=remove";
            }
        }
    </script>
</asp:Content>
