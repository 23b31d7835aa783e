/// <summary>
/// Provides logging functionalities.
/// </summary>
public sealed partial class Logger
{
  /// <summary>
  /// Trace level of a log item, from least to most severe. The values index levelStr.
  /// </summary>
  public enum LogLevel
  {
    /// <summary>Detail only of use when debugging.</summary>
    Debug,
    /// <summary>Normal progress.</summary>
    Info,
    /// <summary>Description of the machine and environment (hardware, drivers).</summary>
    Message,
    /// <summary>Something missing or odd that the program gets past.</summary>
    Warning,
    /// <summary>A failed operation.</summary>
    Error,
    /// <summary>A failure that stops the current job (the caller throws or gives up).</summary>
    Fatal
  }
}
