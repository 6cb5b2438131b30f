using System.Collections.Generic;

namespace Lornevia.ApplicationManagement.LorneviaApplication {
  /// <summary>
  /// Parses "/Name=value" arguments over fixed defaults; unknown arguments are ignored.
  /// </summary>
  public class ApplicationArguments
  {
    public ApplicationArguments(IEnumerable<string> args)
    {
      ApplicationName = "SMS";
      ApplicationInstance = "";
      RootRegistryPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Lornevia\\SMS\\MBES";
      ConfigurationFile = "es50_config.xml";
      foreach (var arg in args) {
        // StartsWith means "/AppNameX=y" also matches; check longer prefixes before shorter ones
        // when adding options.
        if (arg.StartsWith("/AppName")) {
          // A value containing '=' splits into more than two parts and is ignored, keeping the
          // default.
          var parts = arg.Split('=');
          if (parts.Length==2)
            ApplicationName = parts[1];
        }
        else if (arg.StartsWith("/AppInstance")) {
          var parts = arg.Split('=');
          if (parts.Length == 2)
            ApplicationInstance = parts[1];
        }
        else if (arg.StartsWith("/RegPath")) {
          var parts = arg.Split('=');
          if (parts.Length == 2)
            RootRegistryPath = parts[1];
        } else if (arg.StartsWith("/ConfigFile")) {
          var parts = arg.Split('=');
          if (parts.Length==2)
            ConfigurationFile= parts[1];
        }
        else if (arg.StartsWith("/DynConfigFile"))
        {
          // Stays null when absent, which disables the application data profile in
          // ComponentLauncher.
          var parts = arg.Split('=');
          if (parts.Length == 2)
            DynamicConfigurationFile = parts[1];
        }
      }
    }

    /// <summary>
    /// Posibility to manually set the <see cref="ApplicationName"/>. Defaults to SMS.
    /// </summary>
    public string ApplicationName { get; private set; }
    /// <summary>
    /// Gets the application instance. Defaults to an empty string.
    /// </summary>
    public string ApplicationInstance { get; private set; }
    /// <summary>
    /// Gets and sets the RegistryPath. Wont work if changed at runtime.
    /// </summary>
    public string RootRegistryPath { get; private set; }
    /// <summary>
    /// Gets and sets the configuration file that hold the framework base setup. Default setting is es50_config.xml
    /// </summary>
    public string ConfigurationFile { get; private set; }
    /// <summary>
    /// Gets and sets the configuration file that hold the custom setup. No default setup.
    /// </summary>
    public string DynamicConfigurationFile
    {
      get;
      private set;
    }
  }
}
