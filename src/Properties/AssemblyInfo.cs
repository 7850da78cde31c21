using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Checkers")]
[assembly: AssemblyProduct("Checkers")]
[assembly: AssemblyCopyright("Copyright © Calrilio")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Program.Tests")]
