using System;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.ApplicationManagement.LorneviaApplication {
  /// <summary>
  /// Class that makes SmartObjectsystem possible to start without a mainframe compiled
  /// </summary>
  public class FramelessMain {
    private Form _mainframe;

    /// <summary>
    /// The main form is taken from the ScreenManager component's "Frame" parameter; it stays null
    /// if either is missing.
    /// </summary>
    private FramelessMain(ApplicationArguments applicationArguments) {
      var componentLauncher = new ComponentLauncher(applicationArguments);
      IComponentLauncher compMgr = componentLauncher.ComponentManager;
      if (compMgr != null) {
        var parameterProvider = compMgr.GetComponentByName("ScreenManager", typeof(IParameterProvider).GUID) as IParameterProvider;
        if (parameterProvider != null) {
          _mainframe = parameterProvider.GetParameter("Frame") as Form;
        }
      }
    }
    private static SplashData _splashData;
    /// <summary>
    /// Sets the splash screen data shown at startup.
    /// </summary>
    /// <param name="splashData">the image data to parse</param>
    public static void OpenSplashScreen(SplashData splashData) {
      _splashData = splashData;
    }

    /// <summary>
    /// Close the splash screen.
    /// </summary>
    public static void CloseSplashScreen() {
      SplashLauncher.CloseForm();
    }

    /// <summary>
    /// Main entry point of a Windows Forms application.
    /// </summary>
    /// <param name="args">The command line arguments.</param>
    /// <param name="startupArgs">Old style command line args for this application.</param>
    [STAThread]
    public static void MainStart(string[] args, string[] startupArgs) {
      try {
        var sosArguments = new ApplicationArguments(args);
        var commandLine = new CommandLineInterpreter(startupArgs);
        // Passing -s on the startup line suppresses the splash screen.
        var showSplashScreen = commandLine.GetCommand("-s") == null;
        // OpenSplashScreen must be called before MainStart or no splash is shown.
        if (showSplashScreen && _splashData != null) SplashLauncher.ShowSplashScreen(_splashData);

        // Components are launched here, while the splash screen is still visible.
        var main = new FramelessMain(sosArguments);
        // close splash screen
        if (showSplashScreen) CloseSplashScreen();
        
        Application.EnableVisualStyles();
        // With a null main form, Application.Run gets no form to run with.
        Application.Run(main._mainframe);
        main._mainframe = null;
      }
      catch (Exception e) {
        CloseSplashScreen();
        MessageBox.Show(e.ToString(), "Exception",
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }
}
