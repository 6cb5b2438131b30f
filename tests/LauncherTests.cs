/*
 * Tests that turn command-line options into ApplicationArguments, build a ComponentLauncher from
 * them, and check the ScreenManager found by name and interface GUID, the global parameter storage
 * and the static ApplicationProperties. One test copies the installation without
 * ComponentManager.dll and launches from that copy in a separate AppDomain, which reports its
 * result back through domain data. Test parallelization is turned off because these tests and the
 * registry tests assert different values of the same static ApplicationProperties, such as
 * ApplicationVersion.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lornevia.ApplicationManagement.LorneviaApplication;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornevia.Tests {
  public class LauncherTests {
    internal static readonly string ConfigSettings = Path.Combine(ApplicationProperties.RootCatalog(), "ConfigSettings");

    /// <summary>
    /// Wraps the raw option strings in ApplicationArguments. The tests query components right after
    /// this constructor returns, so constructing the launcher is all the launch they need.
    /// </summary>
    internal static ComponentLauncher Launch(params string[] args) {
      return new ComponentLauncher(new ApplicationArguments(args));
    }

    /// <summary>
    /// Profile folder for an application name. The tests delete it in finally blocks, and
    /// Directory.Delete throws if the folder is missing, so they expect the launch to have created
    /// it.
    /// </summary>
    internal static string Profile(string appName) {
      return "/usr/share/Lornevia/" + appName;
    }

    [Fact]
    public void ArgumentsKeepDefaultsForUnknownArgumentsAndValuesHoldingEquals() {
      // Unknown options are ignored, and a value holding a second '=' is not taken. For example,
      // "/AppName=a=b" leaves the name at its default "SMS".
      var arguments = new ApplicationArguments(new[] { "/Unknown=x", "/AppName=a=b", "/RegPath=x=y" });
      Assert.Equal("SMS", arguments.ApplicationName);
      Assert.Equal("", arguments.ApplicationInstance);
      Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\Lornevia\SMS\MBES", arguments.RootRegistryPath);
      Assert.Equal("es50_config.xml", arguments.ConfigurationFile);
      Assert.Null(arguments.DynamicConfigurationFile);
    }

    [Fact]
    public void ArgumentsTakeEachOption() {
      var arguments = new ApplicationArguments(new[] { "/AppName=A", "/AppInstance=2", @"/RegPath=HKEY_CURRENT_USER\X", "/ConfigFile=c.xml", "/DynConfigFile=d.xml" });
      // Comparing whole arrays makes one failure show all five parsed values at once.
      Assert.Equal(new[] { "A", "2", @"HKEY_CURRENT_USER\X", "c.xml", "d.xml" },
        new[] { arguments.ApplicationName, arguments.ApplicationInstance, arguments.RootRegistryPath, arguments.ConfigurationFile, arguments.DynamicConfigurationFile });
    }

    [Fact]
    public void LaunchHandsOnTheConfigurationAndFindsTheScreenManagersFrame() {
      try {
        // No /RegPath is given, so the default registry path should reach the global parameter
        // storage unchanged.
        var launcher = Launch("/AppName=TestStart", "/AppInstance=3", "/DynConfigFile=user.xml");
        var screenManager = (IParameterProvider)launcher.GetComponentByName("ScreenManager", typeof(IParameterProvider).GUID);
        Assert.Equal("TestStart", ((Form)screenManager.GetParameter("Frame")).Text);
        // A GUID that no component implements gives null rather than an exception.
        Assert.Null(launcher.GetComponentByName("ScreenManager", Guid.NewGuid()));
        Assert.Equal("5.0.0.0", ApplicationProperties.ApplicationVersion);
        Assert.Equal("3", ApplicationProperties.ApplicationInstance);
        Assert.Equal(ApplicationProperties.RootCatalog(), ApplicationProperties.ApplicationRootPath);
        Assert.Equal("TestStart", launcher.ComponentManager.GlobalParameterStorage.GetStrValue("AppName"));
        Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\Lornevia\SMS\MBES", launcher.ComponentManager.GlobalParameterStorage.GetStrValue("RegPath"));
      }
      finally {
        Directory.Delete(Profile("TestStart"), true);
      }
    }

    [Fact]
    public void MissingComponentManagerDllGivesNoComponentManager() {
      // A copy of the installation without ComponentManager.dll, run in a domain of its own.
      var root = ApplicationProperties.RootCatalog();
      var copy = Path.Combine(Path.GetTempPath(), "LorneviaMissingComponentManager");
      // file.Substring(root.Length) keeps the leading separator of the relative path. For example,
      // root C:\App and file C:\App\bin\x.dll give copy + "\bin\x.dll".
      foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("ComponentManager.dll"))) {
        Directory.CreateDirectory(Path.GetDirectoryName(copy + file.Substring(root.Length)));
        File.Copy(file, copy + file.Substring(root.Length), true);
      }
      // Setting ApplicationBase to the copied bin makes the new domain probe for assemblies in the
      // copy, where ComponentManager.dll is absent.
      var domain = AppDomain.CreateDomain("MissingComponentManager", null, new AppDomainSetup { ApplicationBase = Path.Combine(copy, "bin") });
      try {
        // DoCallBack runs the static method inside the new domain, which reports its result back
        // as a boolean through SetData.
        domain.DoCallBack(LaunchWithoutComponentManager);
        Assert.Equal(true, domain.GetData("NoComponentManager"));
      }
      finally {
        // The domain is unloaded before the copy is deleted, because files it has loaded may stay
        // in use while it lives.
        AppDomain.Unload(domain);
        Directory.Delete(copy, true);
        Directory.Delete(Profile("TestMissing"), true);
      }
    }

    private static void LaunchWithoutComponentManager() {
      var launcher = Launch("/AppName=TestMissing", "/DynConfigFile=user.xml");
      AppDomain.CurrentDomain.SetData("NoComponentManager", launcher.ComponentManager == null
        && launcher.GetComponentByName("ScreenManager", typeof(IParameterProvider).GUID) == null);
    }
  }
}
