using System;

namespace Lornevia.CommonAndInterfaces.Utility {
  /// <summary>
  /// Reads flags such as "-s" or "-b name" from a command line.
  /// </summary>
  public class CommandLineInterpreter {
    private readonly string[] _args;

    /// <summary>
    /// Constructs an interpreter over the arguments.
    /// </summary>
    public CommandLineInterpreter(string[] args) {
      _args = args ?? new string[0];
    }

    /// <summary>
    /// Null when the flag is absent; else the argument after it, "" when there is none.
    /// </summary>
    public string GetCommand(string flag) {
      var index = Array.IndexOf(_args, flag);
      if (index < 0) return null;
      return index + 1 < _args.Length ? _args[index + 1] : "";
    }
  }
}
