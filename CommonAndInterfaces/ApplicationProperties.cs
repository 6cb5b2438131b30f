using System.IO;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// What the running application is and where it is installed.
  /// </summary>
  public static class ApplicationProperties {
    /// <summary>
    /// The Version value of the configuration's SystemInfo key.
    /// </summary>
    public static string ApplicationVersion { get; private set; }
    /// <summary>
    /// The application instance.
    /// </summary>
    public static string ApplicationInstance { get; set; }
    /// <summary>
    /// The application name.
    /// </summary>
    public static string ApplicationName { get; set; }
    /// <summary>
    /// The full path of the installation root.
    /// </summary>
    public static string ApplicationRootPath { get; set; }

    /// <summary>
    /// The installation root: the folder above the bin folder holding this assembly.
    /// </summary>
    public static string RootCatalog() {
      return Path.GetDirectoryName(Path.GetDirectoryName(typeof(ApplicationProperties).Assembly.Location));
    }

    /// <summary>
    /// Reads the Version value of the SystemInfo key.
    /// </summary>
    public static void SetApplicationVersion(ParamStg systemInfo) {
      ApplicationVersion = systemInfo.GetStrValue("Version");
    }
  }
}
