using System.Runtime.CompilerServices;

// 007 ObjectModel (Resource) adds back-reference bind variables through ServerSelect.InternalAddBindVariable.
[assembly: InternalsVisibleTo("Weltador.Cloud.ObjectModel")]
[assembly: InternalsVisibleTo("Scripting.Tests")]
