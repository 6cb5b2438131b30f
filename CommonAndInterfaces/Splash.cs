using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// The splash screen's image, as read from a file or a resource.
  /// </summary>
  public class SplashData {
    /// <summary>
    /// Constructs the data over the image's bytes.
    /// </summary>
    public SplashData(byte[] image) {
      Image = image;
    }

    /// <summary>
    /// The bytes of the image.
    /// </summary>
    public byte[] Image { get; private set; }
  }

  /// <summary>
  /// Shows and closes the splash screen.
  /// </summary>
  public static class SplashLauncher {
    private static Form _form;

    /// <summary>
    /// Shows a borderless, centred form with the image, painted at once on the calling thread.
    /// </summary>
    public static void ShowSplashScreen(SplashData splashData) {
      var image = Image.FromStream(new MemoryStream(splashData.Image));
      _form = new Form {
        FormBorderStyle = FormBorderStyle.None,
        StartPosition = FormStartPosition.CenterScreen,
        ShowInTaskbar = false,
        ClientSize = image.Size,
        BackgroundImage = image
      };
      _form.Show();
      Application.DoEvents();
    }

    /// <summary>
    /// Closes the splash screen; does nothing when none is shown.
    /// </summary>
    public static void CloseForm() {
      if (_form == null) return;
      _form.Close();
      _form = null;
    }
  }
}
