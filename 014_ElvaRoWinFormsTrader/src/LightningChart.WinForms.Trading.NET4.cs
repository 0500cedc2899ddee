using System.Reflection;

[assembly: AssemblyVersion("3.0.1.1")]
