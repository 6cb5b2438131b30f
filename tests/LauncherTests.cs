using System;
using System.IO;
using System.Windows.Forms;
using Lornevia.ApplicationManagement.LorneviaApplication;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornevia.Tests {
  public class LauncherTests {
    internal static readonly string ConfigSettings = Path.Combine(ApplicationProperties.RootCatalog(), "ConfigSettings");

    internal static ComponentLauncher Launch(string appName, CommandLineInterpreter commandLine = null, params string[] args) {
      var arguments = new ApplicationArguments(args.Length > 0 ? args : new[] { "/AppName=" + appName, "/DynConfigFile=user.xml" });
      return commandLine == null ? new ComponentLauncher(arguments) : new ComponentLauncher(arguments, commandLine);
    }

    internal static string Profile(string appName) {
      return "/usr/share/Lornevia/" + appName;
    }

    [Fact]
    public void ArgumentsKeepDefaultsForUnknownArgumentsAndValuesHoldingEquals() {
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
      Assert.Equal(new[] { "A", "2", @"HKEY_CURRENT_USER\X", "c.xml", "d.xml" },
        new[] { arguments.ApplicationName, arguments.ApplicationInstance, arguments.RootRegistryPath, arguments.ConfigurationFile, arguments.DynamicConfigurationFile });
    }

    [Fact]
    public void LaunchHandsOnTheConfigurationAndFindsTheScreenManagersFrame() {
      try {
        var launcher = Launch("TestStart", null, "/AppName=TestStart", "/AppInstance=3", "/DynConfigFile=user.xml");
        var screenManager = (IParameterProvider)launcher.GetComponentByName("ScreenManager", typeof(IParameterProvider).GUID);
        Assert.Equal("TestStart", ((Form)screenManager.GetParameter("Frame")).Text);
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
      var bin = Path.Combine(ApplicationProperties.RootCatalog(), "bin");
      var dll = Path.Combine(bin, "ComponentManager.dll");
      File.Move(dll, dll + ".moved");
      // A domain of its own, where ComponentManager.dll was never loaded.
      var domain = AppDomain.CreateDomain("MissingComponentManager", null, new AppDomainSetup { ApplicationBase = bin });
      try {
        domain.DoCallBack(LaunchWithoutComponentManager);
        Assert.Equal(true, domain.GetData("NoComponentManager"));
      }
      finally {
        AppDomain.Unload(domain);
        File.Move(dll + ".moved", dll);
        Directory.Delete(Profile("TestMissing"), true);
      }
    }

    private static void LaunchWithoutComponentManager() {
      var launcher = Launch("TestMissing");
      AppDomain.CurrentDomain.SetData("NoComponentManager", launcher.ComponentManager == null
        && launcher.GetComponentByName("ScreenManager", typeof(IParameterProvider).GUID) == null);
    }
  }
}
