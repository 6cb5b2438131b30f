using System;
using System.IO;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;


namespace Lornevia.ApplicationManagement.LorneviaApplication
{
    /// <summary>
    /// This class will bootstrap the component manager that starts the application.
    /// </summary>
    public class ComponentLauncher
    {
        #region Private instance variables
        private IComponentLauncher _compMgr;
        private XmlStructuredStorage _configStorage;
        private ParamStg _globalStorage;
        #endregion

        /// <summary>
        ///     Gets the reference to the Componentmanager.
        /// </summary>
        /// <value>The component manager.</value>
        public IComponentLauncher ComponentManager
        {
            get
            {
                return _compMgr;
            }
        }

        /// <summary>
        /// Construct a ComponentLauncher.
        /// </summary>
        /// <param name="applicationArguments"></param>
        public ComponentLauncher(ApplicationArguments applicationArguments)
        {
            Initialize(applicationArguments, null);
        }

        /// <summary>
        /// Construct a ComponentLauncher.
        /// </summary>
        /// <param name="applicationArguments"></param>
        /// <param name="commandLine"></param>
        public ComponentLauncher(ApplicationArguments applicationArguments, CommandLineInterpreter commandLine)
        {
            Initialize(applicationArguments, commandLine);
        }

        /// <summary>
        /// Order matters: configuration must be loaded and merged before the component manager is
        /// created and launched, because the storages are handed to it just before
        /// LaunchComponents.
        /// </summary>
        private void Initialize(ApplicationArguments applicationArguments, CommandLineInterpreter commandLine)
        {
            // get the root path of the framework installation
            var rootCatalog = ApplicationProperties.RootCatalog();
            var binCatalog = rootCatalog + @"\bin";

            // get the application data path
            var appDataCatalog = string.Empty;
            // The profile folder is only used when a dynamic configuration file is named;
            // otherwise appDataCatalog stays empty and the root catalog is used.
            if (!string.IsNullOrEmpty(applicationArguments.DynamicConfigurationFile))
            {
                // a dynamic configuration file is provided, we need to store configuration within the application profile
                appDataCatalog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            if (!string.IsNullOrEmpty(appDataCatalog)) // if application profile is to be used
            {
                // Example: ApplicationName "SMS" gives CommonApplicationData\Lornevia\SMS.
                appDataCatalog += @"\Lornevia\" + applicationArguments.ApplicationName; // compute the application data path
            }

            // load the configuration
            var configurationFile = string.Empty;
            // Without a dynamic file the path starts with a bare backslash, e.g.
            // "\es50_config.xml", so it resolves against the current drive root.
            if (!string.IsNullOrEmpty(applicationArguments.DynamicConfigurationFile))
            {
                // we have a dynamic configuration file, we need to find the static configuration  inside the installation folder
                configurationFile = rootCatalog + @"\ConfigSettings";     // compute configuration file path within installation folder
            }
            // compute configuration file name with or without the path component
            configurationFile += @"\" + applicationArguments.ConfigurationFile;
            XmlStructuredStorage auxStorage = null;
            if (commandLine != null)
            {
                // With -b, the named file under ConfigSettings becomes the primary storage and the
                // base configuration file is merged into it.
                string configParam = commandLine.GetCommand("-b");
                if (!string.IsNullOrEmpty(configParam))
                {                    
                    string extraConfigurationFile = rootCatalog + @"\ConfigSettings\" + configParam;
                    _configStorage = XmlStructuredStorage.CreateFromFile(extraConfigurationFile);
                    auxStorage = XmlStructuredStorage.CreateFromFile(configurationFile);
                    // If either file fails to load no merge happens, and the other file is used.
                    if ((auxStorage != null) && (_configStorage != null))
                    {
                        // Merge because it could be nice to have the base configuration file when you are making components come up their init method with command line base
                        _configStorage.Merge(auxStorage);
                    }
                    _configStorage = _configStorage ?? auxStorage;
                }
                else
                {
                    _configStorage = XmlStructuredStorage.CreateFromFile(configurationFile);
                }
            }
            else
            {
                _configStorage = XmlStructuredStorage.CreateFromFile(configurationFile);
            }
            if (_configStorage == null)
            {
                throw new FileNotFoundException("The configuration file could not be loaded.", configurationFile);
            }

            // load dynamic configuration file (if any)
            XmlStructuredStorage dynamicConfigurationStorage = null;
            if (!string.IsNullOrEmpty(applicationArguments.DynamicConfigurationFile))
            {
                var dynamicConfigurationFile = appDataCatalog; // dynamic configuration is written within the common application data folder
                dynamicConfigurationFile += @"\ConfigSettings";
                // The ConfigSettings folder under the profile is created on first run so the empty
                // file below can be saved.
                if (!Directory.Exists(dynamicConfigurationFile))
                {
                    Directory.CreateDirectory(dynamicConfigurationFile);
                }
                dynamicConfigurationFile += @"\" + applicationArguments.DynamicConfigurationFile;
                if (File.Exists(dynamicConfigurationFile))
                {
                    dynamicConfigurationStorage = XmlStructuredStorage.CreateFromFile(dynamicConfigurationFile);
                }
                else
                {
                    // A missing dynamic file is created empty so later writes have a target.
                    dynamicConfigurationStorage = XmlStructuredStorage.CreateEmpty();
                    dynamicConfigurationStorage.Save(dynamicConfigurationFile);
                }
            }

            // assembly dynamic configuration with static configuration
            if (dynamicConfigurationStorage != null)
            {
                var mergeRules = new System.Collections.Generic.List<MergeRule>();
                // Installed licence options are matched on their Code attribute and keep their
                // attributes during the merge.
                mergeRules.Add(new MergeRule("ApplicationConfiguration\\OptionsManager\\InstalledOptions", "License", "Code", NodeMergeModeEnum.MM_KEEP_ATTRIBUTES));
                _configStorage.Merge(dynamicConfigurationStorage, mergeRules);
                // Changes made through _configStorage are also written to the dynamic file,
                // leaving the static file as loaded.
                _configStorage.SetAssociatedWriteOnlyStorage(dynamicConfigurationStorage);
            }

            // global configuration
            var xmlStorageControl = _configStorage.RAWSTG as IXmlStorageControl;
            if (xmlStorageControl != null)
            {
                // Enables saving on every update when the raw storage supports IXmlStorageControl.
                xmlStorageControl.AutoSaveChanges = 1; // auto saving on update
            }
            // Mirrors ComponentManager.SetGlobalConfig: the same RegPath and AppName keys under
            // "Application configuration".
            _globalStorage = ParamStg.OpenMemoryStg("Application configuration");

            _globalStorage.SetStrValue("RegPath", applicationArguments.RootRegistryPath);
            _globalStorage.SetStrValue("AppName", applicationArguments.ApplicationName);

            ApplicationProperties.SetApplicationVersion(new ParamStg(_configStorage.OpenKey("SystemInfo")));
            ApplicationProperties.ApplicationInstance = applicationArguments.ApplicationInstance;
            ApplicationProperties.ApplicationName = applicationArguments.ApplicationName;

            // create the component manager
            _compMgr = Instantiator.CreateInstance<IComponentLauncher>(rootCatalog + @"\bin\ComponentManager.dll", "Lornevia.ComponentManagement.ComponentManager.ComponentManager");
            // If the DLL cannot be instantiated, no components launch and ComponentManager returns
            // null.
            if (_compMgr != null) // if the component manager was created properly
            {
                // prepare the component manager
                _compMgr.InstallationRootCatalog = rootCatalog; // set root catalog to the installation root
                // Without a profile folder, application data shares the installation root.
                _compMgr.ApplicationDataRootCatalog = !string.IsNullOrEmpty(appDataCatalog)
                                                          ? appDataCatalog
                                                          : rootCatalog;

                if (_compMgr.InstallationRootCatalog != null)
                {
                    ApplicationProperties.ApplicationRootPath = Path.GetFullPath(_compMgr.InstallationRootCatalog);
                }
                _compMgr.GlobalParameterStorage = _globalStorage;
                _compMgr.ConfigurationParameterStorage = _configStorage;

                // launch the components
                _compMgr.LaunchComponents(binCatalog);
            }
        }

        /// <summary>
        /// Gets registered component by the name provided.
        /// </summary>
        /// <param name="name">
        ///     The name of the registered component.
        /// </param>
        /// <param name="serviceID">
        ///     The identifier of the requested service.
        /// </param>
        /// <returns>
        ///     If the component is found it is returned, else null.
        /// </returns>
        public object GetComponentByName(string name, Guid serviceID)
        {
            // Components cannot set references to each other because
            // they can generate infinite referencecounts that never are dereferenced. we have to
            // query for components on demand
            if (_compMgr != null)
            {
                // ask the component manager to return the requested component
                return _compMgr.GetComponentByName(name, serviceID);
            }
            // no component manager is created
            return null;
        }
    }
}
