using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Brimeto SP80 Proxy Driver")]
[assembly: AssemblyDescription("Brimeto SP80 Proxy Driver")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Brimeto Inc.")]
[assembly: AssemblyProduct("Brimeto Precision SDK")]
[assembly: AssemblyCopyright("Copyright (c) 2023, Brimeto Inc.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: Guid("41628196-9740-423f-9643-2a5902d4a5ad")]
[assembly: ComVisible(false)]

[assembly: AssemblyVersion(CommonAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(CommonAssemblyInfo.FileVersion)]

static class CommonAssemblyInfo
{
    internal const string Company = "Brimeto Inc.";
    internal const string Product = "Brimeto Precision SDK";
    internal const string Copyright = "Copyright (c) 2023, Brimeto Inc.";
    internal const string Version = "2023.1.26696.79";
    internal const string FileVersion = "2023.1.26696.79";
}
