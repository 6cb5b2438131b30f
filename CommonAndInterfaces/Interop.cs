using System;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage {
  /// <summary>
  /// A storage of keys holding string values, positioned on one key.
  /// </summary>
  public interface IStructuredParameterStorage {
    /// <summary>
    /// Moves this storage into the key, creating it; a backslash path enters level by level.
    /// </summary>
    void EnterKey(string key);
    /// <summary>
    /// A storage over the sub-key; null when it does not exist.
    /// </summary>
    IStructuredParameterStorage OpenKey(string key);
    /// <summary>
    /// Sets a value.
    /// </summary>
    void SetStrValue(string name, string value);
    /// <summary>
    /// Reads a value; null when it does not exist.
    /// </summary>
    string GetStrValue(string name);
    /// <summary>
    /// The names of the sub-keys.
    /// </summary>
    string[] GetKeyNames();
  }

  /// <summary>
  /// Controls an XML storage.
  /// </summary>
  public interface IXmlStorageControl {
    /// <summary>
    /// 1 saves the storage on every update.
    /// </summary>
    int AutoSaveChanges { get; set; }
  }

  /// <summary>
  /// How a matched node is merged.
  /// </summary>
  public enum NodeMergeModeEnum {
    /// <summary>
    /// The existing values stay; only the missing ones are added.
    /// </summary>
    MM_KEEP_ATTRIBUTES
  }

  /// <summary>
  /// Under KeyPath, NodeName keys match on the value of KeyAttribute instead of their name.
  /// </summary>
  public class MergeRule {
    /// <summary>
    /// Constructs a rule.
    /// </summary>
    public MergeRule(string keyPath, string nodeName, string keyAttribute, NodeMergeModeEnum mode) {
      KeyPath = keyPath;
      NodeName = nodeName;
      KeyAttribute = keyAttribute;
      Mode = mode;
    }

    /// <summary>
    /// The backslash path of the parent key, from the root.
    /// </summary>
    public string KeyPath { get; private set; }
    /// <summary>
    /// The name of the keys the rule matches.
    /// </summary>
    public string NodeName { get; private set; }
    /// <summary>
    /// The value that identifies a key.
    /// </summary>
    public string KeyAttribute { get; private set; }
    /// <summary>
    /// How a matched key is merged.
    /// </summary>
    public NodeMergeModeEnum Mode { get; private set; }
  }
}

namespace Lornevia.CommonAndInterfaces.Interop.ComponentManagement {
  /// <summary>
  /// Creates and holds the configured components.
  /// </summary>
  public interface IComponentContainer {
    /// <summary>
    /// Sets the configuration the components are read from.
    /// </summary>
    void SetConfigurationContext(IStructuredParameterStorage storage);
    /// <summary>
    /// Creates the components listed under the storage's Components key.
    /// </summary>
    void LaunchComponents(IStructuredParameterStorage storage);
    /// <summary>
    /// Disposes and forgets the components.
    /// </summary>
    void ShutdownComponents();
  }

  /// <summary>
  /// A container that takes a global configuration.
  /// </summary>
  public interface IComponentContainer2 {
    /// <summary>
    /// Sets the global configuration.
    /// </summary>
    void SetGlobalConfiguration(IStructuredParameterStorage storage);
  }

  /// <summary>
  /// Finds components by name.
  /// </summary>
  public interface IComponentIntegrator {
    /// <summary>
    /// Sets result to the named component; throws InvalidCastException when it lacks the service.
    /// </summary>
    void QueryComponentService(string name, ref Guid service, ref object result);
  }

  /// <summary>
  /// Tells where the installation is.
  /// </summary>
  public interface IInstallationInfo {
    /// <summary>
    /// The root folder of the installation.
    /// </summary>
    string InstallationRootCatalog { get; }
  }
}

namespace Lornevia.CommonAndInterfaces.Interop.Parameter {
  /// <summary>
  /// A component that hands out named parameters.
  /// </summary>
  [Guid("4c1f7a52-93d8-4e0b-a6f1-2b7d5e90c3a4")]
  public interface IParameterProvider {
    /// <summary>
    /// The parameter of that name, or null.
    /// </summary>
    object GetParameter(string name);
  }
}
