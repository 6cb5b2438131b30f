using System;

namespace Lornevia.ApplicationManagement.LorneviaApplication {
  /// <summary>
  /// The start of LorneviaApplication.exe.
  /// </summary>
  public static class Program {
    /// <summary>
    /// Starts the application with its command line as both argument lists.
    /// </summary>
    [STAThread]
    public static void Main(string[] args) {
      FramelessMain.MainStart(args, args);
    }
  }
}
