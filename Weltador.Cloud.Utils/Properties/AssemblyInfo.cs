using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Weltador.Cloud.Utils")]
[assembly: AssemblyDescription("Encryption, application server and two-factor utilities of the WELTADOR Touch Apps Server")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Utils.Tests")]
