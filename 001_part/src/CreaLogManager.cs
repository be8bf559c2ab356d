/*
 * Routes text messages to the Unity console at a chosen severity, dropping any below a threshold
 * held on one shared component. Callers reach it through Instance, which creates a persistent
 * object on first use. The Log overloads chain down to the three-argument version, which checks
 * the threshold, prefixes an optional source name, then picks the console call by level.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Log manager class that provide logging in various log levels.
/// Implements singleton pattern.
/// </summary>
public class CreaLogManager : MonoBehaviour
{
    /// <summary>
    /// Filtering compares these numeric values, so a new member's place in the order is set by its
    /// number.
    /// </summary>
    public enum LogLevels
    {
        developer = 1,
        Debug = 5,
        Log = 10,
        Info = 11,
        Notify = 12,
        Notification = 13,
        Success = 14,
        Warning = 20,
        Error = 30,
        Exception = 40,
        None = 100
    }

    // Instance for singleton pattern
    private static CreaLogManager _instance;
    /// <summary>
    /// When unset it holds 0, which is below every member, so every level passes.
    /// </summary>
    [HideInInspector]
    public LogLevels CurrentLogLevel;
    public static bool IsDebugMode = false;


    public static CreaLogManager Instance
    {
        get
        {
            //if no instance, create one
            if (_instance == null)
            {
                // This object is only created when no instance exists yet; DontDestroyOnLoad keeps
                // it across scene loads.
                GameObject obj = new GameObject("_CreaLogManager");
                _instance = obj.AddComponent<CreaLogManager>();
                DontDestroyOnLoad(obj);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        // A second component, such as one placed in a scene, destroys its own object so that a
        // single instance remains.
        if (_instance != null && _instance != this)
        {
            //if instane exist, destroy
            Destroy(gameObject);
        }
        else
        {
            //make the instance of the static variable this
            _instance = this;
        }
    }

    public void SetLogLevel(LogLevels logLevel)
    {
        CurrentLogLevel = logLevel;
    }

    #region Public Log Methods

    public void Log(string log)
    {
        Log(LogLevels.Log, log);
    }

    public void Log(LogLevels logLevel, string log)
    {
        Log(logLevel, log, string.Empty);
    }

    public void Log(LogLevels logLevel, string log, string baseName)
    {
        if (!CheckLogRequirements(logLevel))
            return;

        StringBuilder logBuilder = new StringBuilder();

        if (!string.IsNullOrEmpty(baseName))
            logBuilder.AppendFormat("[{0}] -> ", baseName);

        logBuilder.Append(log);

        switch (logLevel)
        {
            case LogLevels.developer:
            case LogLevels.Debug:
            case LogLevels.Info:
            case LogLevels.Notify:
            case LogLevels.Notification:
            case LogLevels.Success:
            case LogLevels.Log:
                Debug.Log(logBuilder.ToString());
                break;
            case LogLevels.Warning:
                Debug.LogWarning(logBuilder.ToString());
                break;
            case LogLevels.Exception:
                // The text is wrapped in a new Exception because Debug.LogException takes an
                // exception rather than a string.
                Debug.LogException(new Exception(logBuilder.ToString()));
                break;
            case LogLevels.Error:
                Debug.LogError(logBuilder.ToString());
                break;
        }
    }

    #endregion Public Log Methods

    #region Private Methods

    private bool CheckLogRequirements(LogLevels logLevel)
    {
        // With CurrentLogLevel at Warning (20), Error (30) passes and Info (11) is dropped. A
        // logLevel of None passes this check but matches no switch case, so nothing is printed.
        return (!IsDebugMode && CurrentLogLevel <= logLevel);
    }

    #endregion Private Methods
}
