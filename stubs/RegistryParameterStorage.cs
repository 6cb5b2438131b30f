// Stand-in for the maker's registry storage server: hands each call on to Microsoft.Win32.Registry.
using Microsoft.Win32;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.RegistryParamStg {
  /// <summary>
  /// A structured parameter storage over registry keys; values are registry values.
  /// </summary>
  public class RegistryParameterStorage : IStructuredParameterStorage {
    private RegistryKey _key;

    /// <summary>
    /// Constructs a storage that is in no key yet.
    /// </summary>
    public RegistryParameterStorage() {
    }

    private RegistryParameterStorage(RegistryKey key) {
      _key = key;
    }

    /// <summary>
    /// Moves into the key, creating it; the first key entered is a full path such as
    /// HKEY_LOCAL_MACHINE\SOFTWARE\Lornevia\SMS\MBES.
    /// </summary>
    public void EnterKey(string key) {
      if (_key == null) {
        var parts = key.Split(new[] { '\\' }, 2);
        _key = parts[0] == Registry.CurrentUser.Name ? Registry.CurrentUser : Registry.LocalMachine;
        key = parts.Length > 1 ? parts[1] : "";
      }
      _key = _key.CreateSubKey(key);
    }

    /// <summary>
    /// A storage over the sub-key; null when it does not exist.
    /// </summary>
    public IStructuredParameterStorage OpenKey(string key) {
      var subKey = _key.OpenSubKey(key, true);
      return subKey == null ? null : new RegistryParameterStorage(subKey);
    }

    /// <summary>
    /// Sets a string value.
    /// </summary>
    public void SetStrValue(string name, string value) {
      _key.SetValue(name, value);
    }

    /// <summary>
    /// Reads a value as a string; null when it does not exist.
    /// </summary>
    public string GetStrValue(string name) {
      var value = _key.GetValue(name);
      return value == null ? null : value.ToString();
    }

    /// <summary>
    /// The names of the sub-keys.
    /// </summary>
    public string[] GetKeyNames() {
      return _key.GetSubKeyNames();
    }
  }
}
