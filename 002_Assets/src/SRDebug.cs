using SRDebugger.Services;
using SRF.Service;

/// <summary>
/// API wrapper for service functionality
/// </summary>
public static class SRDebug
{
    /// <summary>
    /// Current version of SRDebugger
    /// </summary>
    public const string Version = "1.8.2";

    /// <summary>
    /// Shortcut to <code>SRServiceManager.GetService<IDebugService>()</code>.
    /// Capitalised due to historical reasons.
    /// </summary>
    /// <example>
    /// SRDebug.Instance.AddOptionContainer(new MyOptionsContainer());
    /// </example>
    /// <exception cref="SRServiceNotFoundException">
    /// If <see cref="IDebugService"/> is not found.
    /// </exception>
    /// <seealso cref="IDebugService"/>
    public static IDebugService Instance
    {
        get
        {
            // Each access asks the service manager again; nothing is cached here, so keep a local
            // reference in hot paths.
            return SRServiceManager.GetService<IDebugService>();
        }
    }

    /// <summary>
    /// Ensures the services are initialised.
    /// Automatically called by most methods here, but occasionally required
    /// for command line access.
    /// </summary>
    public static void Init()
    {
        // Return values are discarded. Each call is made only so that the service exists
        // afterwards.
        SRServiceManager.GetService<IConsoleService>();
        SRServiceManager.GetService<IDebugService>();
    }
}
