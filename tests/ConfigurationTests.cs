/*
 * Exercises the configuration path from start to end: a launcher built from application arguments
 * and a command line, then the component manager's configuration storage read and written through.
 * Merging two XML storages is also tested on its own. The tests that pass an AppName delete that
 * profile folder in finally. Files written into the shared ConfigSettings folder are removed the
 * same way.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Lornevia.ApplicationManagement.LorneviaApplication;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.Utility;
using Xunit;

namespace Lornevia.Tests {
  public class ConfigurationTests {
    /// <summary>
    /// Loads the XML through CreateFromFile. The document is already in memory, so the file can be
    /// deleted at once. With AutoSaveChanges left at 0, nothing is written back to the deleted
    /// path.
    /// </summary>
    private static XmlStructuredStorage Storage(string xml) {
      var file = Path.GetTempFileName();
      File.WriteAllText(file, xml);
      var storage = XmlStructuredStorage.CreateFromFile(file);
      File.Delete(file);
      return storage;
    }

    [Fact]
    public void MinusBMergesTheBaseFileIntoTheNamedFile() {
      var extra = Path.Combine(LauncherTests.ConfigSettings, "extra_test.xml");
      File.WriteAllText(extra, "<Configuration><SystemInfo Build=\"7\" /><Extra Value=\"1\" /></Configuration>");
      try {
        var config = new ComponentLauncher(new ApplicationArguments(new[] { "/AppName=TestExtra", "/DynConfigFile=user.xml" }),
          new CommandLineInterpreter(new[] { "-b", "extra_test.xml" })).ComponentManager.ConfigurationParameterStorage;
        // Extra and Build exist only in the -b file, while Version is absent from it, so values
        // from both files must be present in the one configuration.
        Assert.Equal("1", config.OpenKey("Extra").GetStrValue("Value"));
        Assert.Equal("7", config.OpenKey("SystemInfo").GetStrValue("Build"));
        Assert.Equal("5.0.0.0", config.OpenKey("SystemInfo").GetStrValue("Version"));
        Assert.NotNull(config.OpenKey(@"Components\ScreenManager"));
      }
      finally {
        File.Delete(extra);
        Directory.Delete(LauncherTests.Profile("TestExtra"), true);
      }
    }

    [Fact]
    public void AMinusBFileThatFailsToLoadLeavesTheBaseFileAndNoFileAtAllIsReported() {
      try {
        // CreateFromFile returns null for a missing file, and the test expects the launcher to go
        // on with the base configuration alone.
        var config = new ComponentLauncher(new ApplicationArguments(new[] { "/AppName=TestNoExtra", "/DynConfigFile=user.xml" }),
          new CommandLineInterpreter(new[] { "-b", "missing.xml" })).ComponentManager.ConfigurationParameterStorage;
        Assert.Equal("5.0.0.0", config.OpenKey("SystemInfo").GetStrValue("Version"));
      }
      finally {
        Directory.Delete(LauncherTests.Profile("TestNoExtra"), true);
      }
      // A missing /ConfigFile is expected to surface as FileNotFoundException instead.
      Assert.Throws<FileNotFoundException>(() => LauncherTests.Launch("/ConfigFile=missing.xml"));
    }

    [Fact]
    public void DynamicFileIsCreatedWrittenThroughAndReadBack() {
      var staticFile = Path.Combine(LauncherTests.ConfigSettings, "es50_config.xml");
      var staticText = File.ReadAllText(staticFile);
      var dynamicFile = LauncherTests.Profile("TestDynamic") + "/ConfigSettings/user.xml";
      try {
        var config = LauncherTests.Launch("/AppName=TestDynamic", "/DynConfigFile=user.xml").ComponentManager.ConfigurationParameterStorage;
        Assert.True(File.Exists(dynamicFile));
        config.OpenKey("SystemInfo").SetStrValue("Theme", "dark");
        config.SetStrValue("Owner", "me");
        // Both values must reach user.xml on disk without an explicit save, while the static
        // file's text stays equal to what it was before.
        Assert.Contains("Theme=\"dark\"", File.ReadAllText(dynamicFile));
        Assert.Contains("Owner=\"me\"", File.ReadAllText(dynamicFile));
        Assert.Equal(staticText, File.ReadAllText(staticFile));
        // A fresh launch must see the value written above.
        config = LauncherTests.Launch("/AppName=TestDynamic", "/DynConfigFile=user.xml").ComponentManager.ConfigurationParameterStorage;
        Assert.Equal("dark", config.OpenKey("SystemInfo").GetStrValue("Theme"));
      }
      finally {
        Directory.Delete(LauncherTests.Profile("TestDynamic"), true);
      }
    }

    [Fact]
    public void WithoutDynamicFileAnUpdateIsSavedToTheLoadedFile() {
      var file = "/tmp/lornevia_autosave_test.xml";
      File.WriteAllText(file, "<Configuration><SystemInfo Version=\"1\" /></Configuration>");
      try {
        var launcher = LauncherTests.Launch("/ConfigFile=tmp/lornevia_autosave_test.xml");
        launcher.ComponentManager.ConfigurationParameterStorage.SetStrValue("Saved", "yes");
        // Without a dynamic file, the update must land in the loaded file itself, right after the
        // set.
        Assert.Contains("Saved=\"yes\"", File.ReadAllText(file));
      }
      finally {
        File.Delete(file);
      }
    }

    [Fact]
    public void MergeMatchesByNameOrRuleKeepsRuleAttributesAndAddsTheRest() {
      var target = Storage("<C><A X=\"1\" Y=\"1\" /><O><L Code=\"a\" Level=\"1\" /><L Code=\"b\" Level=\"1\" /></O></C>");
      var source = Storage("<C><A X=\"2\" Z=\"2\"><N /></A><O><L Code=\"b\" Level=\"2\" Extra=\"2\" /><L Code=\"c\" /></O><New /></C>");
      // At the root no rule applies, so A matches by name and takes X=2 and Z=2 while Y=1 stays;
      // its unmatched N is copied whole. Under O the rule matches L on Code: b keeps Level=1 and
      // gains Extra=2, while c and New have no match and are appended.
      target.Merge(source, new List<MergeRule> { new MergeRule("O", "L", "Code", NodeMergeModeEnum.MM_KEEP_ATTRIBUTES) });
      var file = Path.GetTempFileName();
      target.Save(file);
      var merged = new XmlDocument();
      merged.Load(file);
      File.Delete(file);
      Assert.Equal("<C><A X=\"2\" Y=\"1\" Z=\"2\"><N /></A><O><L Code=\"a\" Level=\"1\" /><L Code=\"b\" Level=\"1\" Extra=\"2\" /><L Code=\"c\" /></O><New /></C>", merged.DocumentElement.OuterXml);
    }
  }
}
