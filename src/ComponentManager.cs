/*
 * Wraps a component container created by ProgID. The constructor opens registry-backed parameter
 * storage at the given path and hands it to the container as its configuration context.
 * SetGlobalConfig adds an in-memory storage holding the registry path and application name.
 * Launch, Shutdown and GetComponent forward to the container. The storages and the container sit
 * in static fields, so every instance shares them and each new instance replaces them for all.
 */
using System;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.ApplicationManagement.LorneviaApplication {
  public class ComponentManager : IComponentManager {
    private string _applicationRootPath = "";
    private static IComponentContainer _componentContainer;
    private static IStructuredParameterStorage _baseStorage;  //For storage which should be known to both Componentmanager and sos.
    private static IStructuredParameterStorage _globalConfiguration;

    /// <summary>
    /// Method to construct a Componentmanager
    /// </summary>
    /// <param name="regPath">Registry path for configuration storage</param>
    public ComponentManager(string regPath) {
      if (regPath == null) {
        throw new ArgumentNullException("regPath", "The Constructor regPath parameter was null");
      }
      _baseStorage = Instantiator.CreateInstanceFromProgID<IStructuredParameterStorage>("Lornevia.RegistryParamStg.RegistryParameterStorage");

      _baseStorage.EnterKey(regPath); //Have to enter the configuration tree on this level to make components children of SOS at the registry level as well.

      // Reads the version from the SystemInfo subkey below regPath, which is why the key must be
      // entered first.
      ApplicationProperties.SetApplicationVersion(new ParamStg(_baseStorage.OpenKey("SystemInfo")));

      _componentContainer = Instantiator.CreateInstanceFromProgID<IComponentContainer>("Lornevia.CompMgr.ComponentManager");
      if (_componentContainer != null) {
        _componentContainer.SetConfigurationContext(_baseStorage);
      }
      // The root path stays empty unless the container also implements IInstallationInfo.
      var installationInfo = _componentContainer as IInstallationInfo;
      if (installationInfo != null) {
        _applicationRootPath = installationInfo.InstallationRootCatalog;
      }
    }

    #region IComponentManager Members
    public string ApplicationRootPath {
      get {
        return _applicationRootPath;
      }
      set {
        _applicationRootPath = value;
      }
    }

    public void SetGlobalConfig(ApplicationArguments sosArguments) {
      _globalConfiguration = Instantiator.CreateInstanceFromProgID<IStructuredParameterStorage>("Lornevia.RegistryParamStg.MemoryStructuredParameterStorage");
      if (_globalConfiguration != null) {
        // RegPath and AppName are written under this key, but the container only sees them if it
        // implements IComponentContainer2; otherwise the storage is built and not handed on.
        _globalConfiguration.EnterKey("Application configuration");
        _globalConfiguration.SetStrValue("RegPath", sosArguments.RootRegistryPath);
        _globalConfiguration.SetStrValue("AppName", sosArguments.ApplicationName);
      }

      var componentContainer = _componentContainer as IComponentContainer2;
      if (componentContainer != null) {
        componentContainer.SetGlobalConfiguration(_globalConfiguration);
      }

    }

    public void Launch() {
      if (_componentContainer != null) {
        _componentContainer.LaunchComponents(_baseStorage);
      }
    }

    public void Shutdown() {
      if (_componentContainer != null) {
        _componentContainer.ShutdownComponents();
      }
    }

    public object GetComponent(string componentName, Guid guid) {
      var componentIntegrator = _componentContainer as IComponentIntegrator;
      if (componentIntegrator != null) {
        object queryForService = null;
        // A cast failure inside the query is swallowed, so the caller gets queryForService as it
        // stands, which is null unless the query set it first. A container without
        // IComponentIntegrator also gives null.
        try {
          componentIntegrator.QueryComponentService(componentName, ref guid, ref queryForService);
        } catch (InvalidCastException) {

        }
        return queryForService;
      }
      return null;
    }
    #endregion


  }
}
