<%@ Control Language="C#" Inherits="Weltador.Cloud.SharedWebItems.AppConfigurationControl" %>
<asp:PlaceHolder ID="ConfigPlaceHolder" runat="server" />
