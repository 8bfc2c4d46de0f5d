using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Lantevan.WinNcc.Tests")]
