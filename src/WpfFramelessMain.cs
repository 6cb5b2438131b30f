using System;
using System.Windows;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;


namespace Lornevia.ApplicationManagement.LorneviaApplication {
  /// <summary>
  /// Class that makes SmartObjectsystem possible to start without a mainframe compiled
  /// </summary>
  public class WpfFramelessMain {

    /// <summary>
    /// The launcher is not kept; it is constructed only for its side effect of starting the
    /// components.
    /// </summary>
    private WpfFramelessMain(ApplicationArguments applicationArguments, CommandLineInterpreter commandLine) {
      new ComponentLauncher(applicationArguments, commandLine);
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
    /// Main entry point of a WPF application.
    /// </summary>
    /// <param name="args">The command line arguments.</param>
    /// <param name="startupArgs">The args from <see cref="Application.Startup"/> event used to start the application.</param>
    [STAThread]
    public static void MainStart(string[] args, StartupEventArgs startupArgs) {
      // Only the Startup event's argument array is used as the startup command line.
      MainStart(args, startupArgs.Args);
    }

    /// <summary>
    /// Main entry point of a WPF application.
    /// </summary>
    /// <param name="args">The command line arguments.</param>
    /// <param name="startupArgs">Old style command line args for this application.</param>
    [STAThread]
    public static void MainStart(string[] args, string[] startupArgs) {
      try {
        var commandLine = new CommandLineInterpreter(startupArgs);
        var showSplashScreen = commandLine.GetCommand("-s") == null;
        // Here -s is checked before arguments are parsed, so a bad argument list cannot prevent
        // the splash screen.
        if (_splashData != null) {
          if (showSplashScreen) SplashLauncher.ShowSplashScreen(_splashData);
        }
          

        var sosArguments = new ApplicationArguments(args);
        new WpfFramelessMain(sosArguments, commandLine);

        // Close splash screen
        CloseSplashScreen();
      }
      catch (Exception e) {
        CloseSplashScreen();
        // No window run loop is started here; the WPF host keeps control after MainStart returns.
        MessageBox.Show(e.ToString(), "Exception",
                               MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }
  }
}
