/*
 * Tests the splash screen, which is shown from image bytes and then closed, and a ComponentManager
 * configured from a throwaway HKEY_CURRENT_USER key. That key holds the version under SystemInfo
 * and each component's assembly and type under Components. The manager takes arguments, launches,
 * finds components by name and GUID, and after Shutdown disposes the frame and stops returning
 * components.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lornevia.ApplicationManagement.LorneviaApplication;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Utility;
using Microsoft.Win32;
using Xunit;

namespace Lornevia.Tests {
  public class SplashAndRegistryTests {
    [Fact]
    public void SplashScreenShowsTheImageUntilClosed() {
      var png = new MemoryStream();
      // A blank 40×30 bitmap, encoded as PNG in memory, serves as the splash image bytes.
      new Bitmap(40, 30).Save(png, ImageFormat.Png);
      SplashLauncher.ShowSplashScreen(new SplashData(png.ToArray()));
      // The splash is the only open form with a background image, so Single throws if none or
      // several are found.
      var splash = Application.OpenForms.Cast<Form>().Single(f => f.BackgroundImage != null);
      Assert.True(splash.Visible);
      Assert.Equal(FormBorderStyle.None, splash.FormBorderStyle);
      Assert.Equal(new Size(40, 30), splash.BackgroundImage.Size);
      SplashLauncher.CloseForm();
      Assert.True(splash.IsDisposed);
      // A second close, after the form is already disposed, must finish without an exception.
      SplashLauncher.CloseForm();
    }

    [Fact]
    public void RegistryConfiguredComponentManagerLaunchesFindsAndShutsDown() {
      // A new GUID per run keeps the key unique, so leftovers from other runs cannot interfere.
      // The finally block deletes the whole tree.
      var key = @"Software\LorneviaTest" + Guid.NewGuid().ToString("N");
      var regPath = @"HKEY_CURRENT_USER\" + key;
      Registry.SetValue(regPath + @"\SystemInfo", "Version", "7.1");
      Registry.SetValue(regPath + @"\Components\ScreenManager", "Assembly", "Stubs.dll");
      Registry.SetValue(regPath + @"\Components\ScreenManager", "Type", "Lornevia.ScreenManagement.ScreenManager");
      try {
        var manager = new ComponentManager(regPath);
        Assert.Equal("7.1", ApplicationProperties.ApplicationVersion);
        Assert.Equal(ApplicationProperties.RootCatalog(), manager.ApplicationRootPath);
        // The global configuration is set before Launch.
        manager.SetGlobalConfig(new ApplicationArguments(new[] { "/AppName=RegistryTest" }));
        manager.Launch();
        var screenManager = (IParameterProvider)manager.GetComponent("ScreenManager", typeof(IParameterProvider).GUID);
        var frame = (Form)screenManager.GetParameter("Frame");
        Assert.Null(manager.GetComponent("Unknown", typeof(IParameterProvider).GUID));
        Assert.Null(manager.GetComponent("ScreenManager", Guid.NewGuid()));
        manager.Shutdown();
        Assert.True(frame.IsDisposed);
        Assert.Null(manager.GetComponent("ScreenManager", typeof(IParameterProvider).GUID));
      }
      finally {
        Registry.CurrentUser.DeleteSubKeyTree(key);
      }
    }
  }
}
