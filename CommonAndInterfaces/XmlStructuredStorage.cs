using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// The managed storage over one XML document.
  /// </summary>
  public class XmlStructuredStorage : ParamStg {
    private readonly XmlParameterStorage _xmlStorage;

    private XmlStructuredStorage(XmlParameterStorage xmlStorage) : base(xmlStorage) {
      _xmlStorage = xmlStorage;
    }

    /// <summary>
    /// Loads the file; null when it cannot be loaded.
    /// </summary>
    public static XmlStructuredStorage CreateFromFile(string file) {
      var document = new XmlDocument();
      try {
        using (var stream = File.OpenRead(file)) {
          document.Load(stream);
        }
      }
      catch (IOException) {
        return null;
      }
      catch (XmlException) {
        return null;
      }
      var storage = new XmlStructuredStorage(new XmlParameterStorage(document));
      storage._xmlStorage.FileName = file;
      return storage;
    }

    /// <summary>
    /// A new storage with no keys.
    /// </summary>
    public static XmlStructuredStorage CreateEmpty() {
      return new XmlStructuredStorage(new XmlParameterStorage());
    }

    /// <summary>
    /// Saves the storage to the file, which later updates are saved to.
    /// </summary>
    public void Save(string file) {
      _xmlStorage.Save(file);
    }

    /// <summary>
    /// Every value set through this storage, or a key opened from it, is also set in that storage.
    /// </summary>
    public void SetAssociatedWriteOnlyStorage(XmlStructuredStorage storage) {
      _xmlStorage.Associated = storage._xmlStorage;
    }

    /// <summary>
    /// Copies source into this storage, keys matching on their names.
    /// </summary>
    public void Merge(XmlStructuredStorage source) {
      Merge(source, new List<MergeRule>());
    }

    /// <summary>
    /// Copies source into this storage; under a rule's KeyPath its NodeName keys match on the
    /// KeyAttribute's value. Unmatched keys are added whole, matched keys take source's values
    /// unless the rule keeps them.
    /// </summary>
    public void Merge(XmlStructuredStorage source, List<MergeRule> rules) {
      Merge(_xmlStorage.Element, source._xmlStorage.Element, "", false, rules);
    }

    private static void Merge(XmlElement target, XmlElement source, string path, bool keepAttributes, List<MergeRule> rules) {
      foreach (XmlAttribute attribute in source.Attributes) {
        if (!keepAttributes || !target.HasAttribute(attribute.Name)) {
          target.SetAttribute(attribute.Name, attribute.Value);
        }
      }
      foreach (var child in source.ChildNodes.OfType<XmlElement>()) {
        var name = XmlConvert.DecodeName(child.Name);
        var rule = rules.FirstOrDefault(r => r.KeyPath == path && r.NodeName == name);
        var match = target.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == child.Name
          && (rule == null || e.GetAttribute(rule.KeyAttribute) == child.GetAttribute(rule.KeyAttribute)));
        if (match == null) {
          target.AppendChild(target.OwnerDocument.ImportNode(child, true));
        }
        else {
          var keep = rule != null && rule.Mode == NodeMergeModeEnum.MM_KEEP_ATTRIBUTES;
          Merge(match, child, path.Length == 0 ? name : path + @"\" + name, keep, rules);
        }
      }
    }
  }
}
