using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// Creates classes by assembly file and type name, or by ProgID.
  /// </summary>
  public static class Instantiator {
    /// <summary>
    /// Loads the assembly file and creates the type; null when it cannot.
    /// </summary>
    public static T CreateInstance<T>(string assemblyFile, string typeName) where T : class {
      try {
        return Activator.CreateInstance(Assembly.LoadFrom(assemblyFile).GetType(typeName, true)) as T;
      }
      catch (Exception e) when (e is IOException || e is BadImageFormatException || e is TypeLoadException) {
        return null;
      }
    }

    /// <summary>
    /// Creates the class of the application's assemblies, those loaded and then those in the bin
    /// folder, whose ProgId or full name is progId; null when there is none.
    /// </summary>
    public static T CreateInstanceFromProgID<T>(string progId) where T : class {
      var binFiles = Directory.EnumerateFiles(ApplicationProperties.RootCatalog() + @"\bin", "*.dll");
      var assemblies = AppDomain.CurrentDomain.GetAssemblies().Concat(binFiles.Select(LoadFromOrNull));
      var type = assemblies.Where(a => a != null).SelectMany(TypesOf).FirstOrDefault(t => t.FullName == progId
        || t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
      return type == null ? null : Activator.CreateInstance(type) as T;
    }

    private static Assembly LoadFromOrNull(string file) {
      try {
        return Assembly.LoadFrom(file);
      }
      catch (BadImageFormatException) {
        return null;
      }
    }

    private static Type[] TypesOf(Assembly assembly) {
      try {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e) {
        return e.Types.Where(t => t != null).ToArray();
      }
    }
  }
}
