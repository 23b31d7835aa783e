using System.IO;

/// <summary>
/// Provides logging functionalities.
/// </summary>
public sealed partial class Logger
{
  /// <summary>
  /// Stream used to write log.
  /// </summary>
  private StreamWriter mFileStreamWriter;

  #region Properties

  /// <summary>
  /// Gets the instance.
  /// </summary>
  /// <returns>The singleton instance.</returns>
  public static Logger GetInstance()
  {
    // The single shared instance. It exists before any caller can reach it.
    return mInstance;
  }

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="Logger"/> class.
  /// </summary>
#pragma warning disable 0169
  private Logger()
  {
  }
#pragma warning restore 0169

  #endregion

  #region Methods

  /// <summary>
  /// Enables the logger.
  /// </summary>
  public void Enable()
  {
    // Only sets the flag. Nothing here opens mFileStreamWriter.
    try
    {
      mInitialized = true;
    }
    catch
    {
      // Nothing to do
    }
  }

  /// <summary>
  /// Write to log.
  /// </summary>
  /// <param name="argLevel">Trace level of item.</param>
  /// <param name="argText">Text to write.</param>
  /// <param name="argSource">Source of the item.</param>
  /// <param name="argFile">Caller file name.</param>
  /// <param name="argMethod">Caller method name.</param>
  /// <param name="argLine">Caller line number.</param>
  public void Write(LogLevel argLevel, string argText, string argSource,
    [ParameterMark] string argFile, [ParameterTag] string argMethod, [ParameterFlag] int argLine)
  {

    // When the logger is disabled, calls return at once at the cost of a single field read.
    if (mInitialized == false)
    {
      return;
    }
  }

  /// <summary>
  /// Gets whether the logger is enabled.
  /// </summary>
  /// <returns>True when the logger is enabled.</returns>
  public bool IsEnabled()
  {
    return mInitialized;
  }

  #endregion

  #region Singleton

  /// <summary>
  /// Singleton instance.
  /// </summary>
  private static Logger mInstance = new Logger();

  #endregion

  #region Class variables

  /// <summary>
  /// Whether the logger is initialized.
  /// </summary>
  private bool mInitialized = false;

  /// <summary>
  /// Log level strings.
  /// </summary>
  private static readonly string[] levelStr =
  {
    StringDecoder.LookupString(-1118861765),
    StringDecoder.LookupString(-1118846054),
    StringDecoder.LookupString(-1118861809),
    StringDecoder.LookupString(-1118861805),
    StringDecoder.LookupString(-1118861593),
    StringDecoder.LookupString(-1118861589)
  };

  #endregion
}
