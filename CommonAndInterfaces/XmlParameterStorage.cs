using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// The raw storage over one XML document: a key is an element, a value an attribute. Without a
  /// file it is the memory storage.
  /// </summary>
  [ProgId("Lornevia.RegistryParamStg.MemoryStructuredParameterStorage")]
  public class XmlParameterStorage : IStructuredParameterStorage, IXmlStorageControl {
    private readonly XmlParameterStorage _root;
    private int _autoSaveChanges;

    /// <summary>
    /// Constructs an empty storage.
    /// </summary>
    public XmlParameterStorage() : this(new XmlDocument()) {
    }

    internal XmlParameterStorage(XmlDocument document) {
      if (document.DocumentElement == null) {
        document.AppendChild(document.CreateElement("Configuration"));
      }
      _root = this;
      Element = document.DocumentElement;
    }

    private XmlParameterStorage(XmlParameterStorage root, XmlElement element) {
      _root = root;
      Element = element;
    }

    internal XmlElement Element { get; private set; }
    internal string FileName { get; set; }
    internal XmlParameterStorage Associated { get; set; }

    /// <summary>
    /// 1 saves on every value set: the associated storage to its file when it has one, else this one.
    /// </summary>
    public int AutoSaveChanges {
      get { return _root._autoSaveChanges; }
      set { _root._autoSaveChanges = value; }
    }

    /// <summary>
    /// Moves this storage into the key, creating it; a backslash path enters level by level.
    /// </summary>
    public void EnterKey(string key) {
      Element = Find(Element, Names(key), true);
    }

    /// <summary>
    /// A storage over the sub-key; null when it does not exist.
    /// </summary>
    public IStructuredParameterStorage OpenKey(string key) {
      var element = Find(Element, Names(key), false);
      return element == null ? null : new XmlParameterStorage(_root, element);
    }

    /// <summary>
    /// Reads a value; null when it does not exist.
    /// </summary>
    public string GetStrValue(string name) {
      var attribute = Element.GetAttributeNode(XmlConvert.EncodeLocalName(name));
      return attribute == null ? null : attribute.Value;
    }

    /// <summary>
    /// The names of the sub-keys.
    /// </summary>
    public string[] GetKeyNames() {
      return Element.ChildNodes.OfType<XmlElement>().Select(e => XmlConvert.DecodeName(e.Name)).ToArray();
    }

    /// <summary>
    /// Sets a value, also at the same key path in the associated storage, and saves with AutoSaveChanges 1.
    /// </summary>
    public void SetStrValue(string name, string value) {
      Element.SetAttribute(XmlConvert.EncodeLocalName(name), value);
      var associated = _root.Associated;
      if (associated != null) {
        var path = new List<string>();
        for (var element = Element; element.ParentNode is XmlElement; element = (XmlElement)element.ParentNode) {
          path.Insert(0, element.Name);
        }
        Find(associated.Element.OwnerDocument.DocumentElement, path, true).SetAttribute(XmlConvert.EncodeLocalName(name), value);
      }
      if (AutoSaveChanges != 1) return;
      if (associated != null && associated.FileName != null) {
        associated.Save(associated.FileName);
      }
      else if (_root.FileName != null) {
        Save(_root.FileName);
      }
    }

    internal void Save(string file) {
      _root.FileName = file;
      using (var stream = File.Create(file)) {
        Element.OwnerDocument.Save(stream);
      }
    }

    private static IEnumerable<string> Names(string path) {
      return path.Split('\\').Select(XmlConvert.EncodeLocalName);
    }

    private static XmlElement Find(XmlElement element, IEnumerable<string> names, bool create) {
      foreach (var name in names) {
        var child = element[name];
        if (child == null) {
          if (!create) return null;
          child = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
        }
        element = child;
      }
      return element;
    }
  }
}
