using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

#if DEBUG

[assembly: AssemblyConfiguration("Debug")]

#else

[assembly: AssemblyConfiguration("")]

#endif

[assembly: AssemblyCompany("Lantevan")]
[assembly: AssemblyCopyright("Copyright © Lantevan 2016")]
[assembly: AssemblyProduct("WinNcc.FileWatcher.Service")]

[assembly: AssemblyVersion("4.6.4.4499")]
[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]

[assembly: NeutralResourcesLanguage("ru-RU")]
