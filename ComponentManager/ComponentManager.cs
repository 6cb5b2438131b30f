using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.ComponentManagement.ComponentManager {
  /// <summary>
  /// Creates the components that the configuration's Components key lists, one sub-key per
  /// component with the values Assembly (a file in the bin catalog) and Type, and finds them by name.
  /// </summary>
  [ProgId("Lornevia.CompMgr.ComponentManager")]
  public class ComponentManager : IComponentLauncher, IComponentContainer, IComponentContainer2, IComponentIntegrator, IInstallationInfo {
    private readonly Dictionary<string, object> _components = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Constructs a manager whose installation root is the application's root catalog.
    /// </summary>
    public ComponentManager() {
      InstallationRootCatalog = ApplicationProperties.RootCatalog();
    }

    /// <summary>
    /// The root folder of the installation.
    /// </summary>
    public string InstallationRootCatalog { get; set; }
    /// <summary>
    /// The root folder of the application's data.
    /// </summary>
    public string ApplicationDataRootCatalog { get; set; }
    /// <summary>
    /// The global configuration.
    /// </summary>
    public IHierarchicalParameterStg GlobalParameterStorage { get; set; }
    /// <summary>
    /// The configuration whose Components key lists the components.
    /// </summary>
    public IHierarchicalParameterStg ConfigurationParameterStorage { get; set; }

    /// <summary>
    /// Creates the configured components from the assemblies in binCatalog.
    /// </summary>
    public void LaunchComponents(string binCatalog) {
      var components = ConfigurationParameterStorage.OpenKey("Components");
      if (components == null) return;
      foreach (var name in components.GetKeyNames()) {
        var key = components.OpenKey(name);
        var component = Instantiator.CreateInstance<object>(binCatalog + @"\" + key.GetStrValue("Assembly"), key.GetStrValue("Type"));
        if (component != null) _components[name] = component;
      }
    }

    /// <summary>
    /// The component of that name when it implements an interface whose GUID is serviceID, else null.
    /// </summary>
    public object GetComponentByName(string name, Guid serviceID) {
      object component;
      return _components.TryGetValue(name, out component) && HasService(component, serviceID) ? component : null;
    }

    /// <summary>
    /// Sets the configuration the components are read from.
    /// </summary>
    public void SetConfigurationContext(IStructuredParameterStorage storage) {
      ConfigurationParameterStorage = new ParamStg(storage);
    }

    /// <summary>
    /// Sets the global configuration.
    /// </summary>
    public void SetGlobalConfiguration(IStructuredParameterStorage storage) {
      GlobalParameterStorage = new ParamStg(storage);
    }

    /// <summary>
    /// Creates the components listed in the storage from the installation's bin catalog.
    /// </summary>
    public void LaunchComponents(IStructuredParameterStorage storage) {
      SetConfigurationContext(storage);
      LaunchComponents(InstallationRootCatalog + @"\bin");
    }

    /// <summary>
    /// Disposes the components that are disposable and forgets them all.
    /// </summary>
    public void ShutdownComponents() {
      foreach (var component in _components.Values.OfType<IDisposable>()) {
        component.Dispose();
      }
      _components.Clear();
    }

    /// <summary>
    /// Leaves result null for an unknown name; throws InvalidCastException for a component without
    /// the service.
    /// </summary>
    public void QueryComponentService(string name, ref Guid service, ref object result) {
      object component;
      if (!_components.TryGetValue(name, out component)) return;
      if (!HasService(component, service)) {
        throw new InvalidCastException(name + " does not offer the service " + service);
      }
      result = component;
    }

    private static bool HasService(object component, Guid serviceID) {
      return component.GetType().GetInterfaces().Any(i => i.GUID == serviceID);
    }
  }
}
