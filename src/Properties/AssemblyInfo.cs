using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Stardrive_RalreVex")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Stardrive_RalreVex.Tests")]
