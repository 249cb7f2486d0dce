using Newtonsoft.Json;
using ScriptHost;

namespace Plugins.Tests
{
    internal static class HostCall
    {
        // One line to the script host: the class's full name, the method and its arguments.
        public static string Call(params object[] call)
        {
            return Host.Call(JsonConvert.SerializeObject(call));
        }
    }
}
