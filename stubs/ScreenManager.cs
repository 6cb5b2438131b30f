// Stand-in for the application's screen component: its Frame is an empty main window.
using System;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.ScreenManagement {
  /// <summary>
  /// Hands out the main window as its "Frame" parameter.
  /// </summary>
  public class ScreenManager : IParameterProvider, IDisposable {
    private readonly Form _frame = new Form { Text = ApplicationProperties.ApplicationName };

    /// <summary>
    /// The main window for "Frame"; null for other names.
    /// </summary>
    public object GetParameter(string name) {
      return name == "Frame" ? _frame : null;
    }

    /// <summary>
    /// Disposes the main window.
    /// </summary>
    public void Dispose() {
      _frame.Dispose();
    }
  }
}
