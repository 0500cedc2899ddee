// Stand-in for Caliburn.Micro's WPF part (not served): the assemblies searched for views and view models.
using System.Reflection;

namespace Caliburn.Micro;

public static class AssemblySource
{
    public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();
}
