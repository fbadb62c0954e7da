<%@ Application Inherits="Weltador.TouchApps.OnPremise.ServerRole.Global" Language="C#" %>
