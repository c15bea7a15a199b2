using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Obratia.Soa")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Obratia, LLC.")]
[assembly: AssemblyProduct("Obratia.Soa")]
[assembly: AssemblyCopyright("Copyright © Obratia, LLC. 2016")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]
[assembly: Guid("75b85ac9-4a01-44fe-93ec-d0459c9ea8fa")]
