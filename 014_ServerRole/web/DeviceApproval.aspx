<%@ Page Title="Device Approval" Language="C#" MasterPageFile="~/JalreLio.Master" AutoEventWireup="true" Inherits="Weltador.TouchApps.OnPremise.ServerRole.DeviceApproval" %>
<asp:Content ID="MainContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <div id="titleDeviceRegister" runat="server"></div>
    <div>
        <asp:CheckBox ID="notApprovedOnly" runat="server" Text="Show devices pending approval only" AutoPostBack="true" OnCheckedChanged="OnCheckedChangedMethod" />
        <asp:Button ID="approveButton" runat="server" Text="Approve All" OnClick="btnApproveAll_Click" />
    </div>
    <div id="Div1" runat="server">
        <asp:GridView ID="GridViewDeviceRegister" runat="server" AutoGenerateColumns="false" AllowSorting="true" CssClass="table"
            OnRowDataBound="GridViewDeviceRegister_RowDataBound" OnRowCommand="GridViewDeviceRegister_RowCommand" OnSorting="GridViewDeviceRegister_Sorting">
            <Columns>
                <asp:BoundField DataField="device_id" HeaderText="Device" SortExpression="device_id" />
                <asp:BoundField DataField="user_id" HeaderText="User" SortExpression="user_id" />
                <asp:BoundField DataField="app_name" HeaderText="App" SortExpression="app_name" />
                <asp:BoundField DataField="client_information" HeaderText="Client" SortExpression="client_information" />
                <asp:BoundField DataField="created" HeaderText="Created" SortExpression="created" />
                <asp:BoundField DataField="status" HeaderText="Status" SortExpression="status" />
                <asp:ButtonField ButtonType="Link" CommandName="APPROVE" />
                <asp:ButtonField ButtonType="Link" CommandName="REJECT" />
            </Columns>
        </asp:GridView>
    </div>
    <asp:ObjectDataSource ID="InstanceAppDeviceRegister" runat="server" TypeName="Weltador.Cloud.AdminDb.InstanceAppDeviceRegisterDataSource" SelectMethod="SelectForInstance">
        <SelectParameters>
            <asp:QueryStringParameter Name="systemID" QueryStringField="systemID" Type="String" />
        </SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
