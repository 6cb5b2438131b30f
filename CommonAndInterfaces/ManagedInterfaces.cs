using System;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces {
  /// <summary>
  /// The storage the component manager reads its configuration through.
  /// </summary>
  public interface IHierarchicalParameterStg {
    /// <summary>
    /// The raw storage below this one.
    /// </summary>
    IStructuredParameterStorage RAWSTG { get; }
    /// <summary>
    /// Opens a sub-key; null when it does not exist.
    /// </summary>
    IStructuredParameterStorage OpenKey(string key);
    /// <summary>
    /// Reads a value; null when it does not exist.
    /// </summary>
    string GetStrValue(string name);
    /// <summary>
    /// Sets a value.
    /// </summary>
    void SetStrValue(string name, string value);
  }

  /// <summary>
  /// The component manager as the application's launcher sees it.
  /// </summary>
  public interface IComponentLauncher {
    /// <summary>
    /// The root folder of the installation.
    /// </summary>
    string InstallationRootCatalog { get; set; }
    /// <summary>
    /// The root folder of the application's data.
    /// </summary>
    string ApplicationDataRootCatalog { get; set; }
    /// <summary>
    /// The global configuration.
    /// </summary>
    IHierarchicalParameterStg GlobalParameterStorage { get; set; }
    /// <summary>
    /// The configuration whose Components key lists the components.
    /// </summary>
    IHierarchicalParameterStg ConfigurationParameterStorage { get; set; }
    /// <summary>
    /// Creates the configured components from the assemblies in binCatalog.
    /// </summary>
    void LaunchComponents(string binCatalog);
    /// <summary>
    /// The component of that name when it offers the service, else null.
    /// </summary>
    object GetComponentByName(string name, Guid serviceID);
  }
}
