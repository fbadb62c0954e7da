using System.Runtime.CompilerServices;

// 004 Base (AppManagerBase reads the App/AppVersionAttribute client version fields) and
// 002 AppBase read internals of the object model.
[assembly: InternalsVisibleTo("Weltador.Cloud.Base")]
[assembly: InternalsVisibleTo("Weltador.Cloud.AppBase")]
