// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): AssemblySource.
// Written from NorvoZa's callers; not the real library's code.
using System.Collections.Generic;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// The assemblies searched for view models and views. Holds the entry assembly from the start;
    /// <see cref="BootstrapperBase.Initialize"/> adds the bootstrapper's own assembly.
    /// </summary>
    public static class AssemblySource
    {
        public static List<Assembly> Instance { get; } = CreateDefault();

        private static List<Assembly> CreateDefault()
        {
            var list = new List<Assembly>();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
                list.Add(entry);
            return list;
        }

        internal static void AddIfMissing(Assembly assembly)
        {
            if (assembly != null && !Instance.Contains(assembly))
                Instance.Add(assembly);
        }
    }
}
