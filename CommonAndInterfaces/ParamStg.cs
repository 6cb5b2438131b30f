using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// The managed storage over a raw structured parameter storage.
  /// </summary>
  public class ParamStg : IHierarchicalParameterStg {
    /// <summary>
    /// Constructs a storage over the raw one.
    /// </summary>
    public ParamStg(IStructuredParameterStorage rawStg) {
      RAWSTG = rawStg;
    }

    /// <summary>
    /// The raw storage below this one.
    /// </summary>
    public IStructuredParameterStorage RAWSTG { get; private set; }

    /// <summary>
    /// A new memory storage entered into the key.
    /// </summary>
    public static ParamStg OpenMemoryStg(string name) {
      var storage = new XmlParameterStorage();
      storage.EnterKey(name);
      return new ParamStg(storage);
    }

    /// <summary>
    /// Opens a sub-key; null when it does not exist.
    /// </summary>
    public IStructuredParameterStorage OpenKey(string key) {
      return RAWSTG.OpenKey(key);
    }

    /// <summary>
    /// Reads a value; null when it does not exist.
    /// </summary>
    public string GetStrValue(string name) {
      return RAWSTG.GetStrValue(name);
    }

    /// <summary>
    /// Sets a value.
    /// </summary>
    public void SetStrValue(string name, string value) {
      RAWSTG.SetStrValue(name, value);
    }
  }
}
