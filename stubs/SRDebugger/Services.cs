// Stand-in for SRDebugger's services and SRF.Service.SRServiceManager: no debug panel exists here, so no
// service is registered and GetService answers null.
namespace SRDebugger.Services
{
    public interface IDebugService
    {
    }

    public interface IConsoleService
    {
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        public static T GetService<T>() where T : class => null;
    }
}
