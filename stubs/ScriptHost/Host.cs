// Stand-in for the product's script host: it loads the plug-ins beside it and calls their public
// methods by name. It reads one call a line from standard input, a JSON array of the class's full
// name, the method and its arguments, e.g. ["Mail.MailAuto","Version"], and prints each result, or
// the exception's message, on a line. Each named class is created once and kept for the lines that
// follow; a static method is called on the class itself.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScriptHost
{
    public static class Host
    {
        private static readonly string[] Plugins = { "DialogPlugin", "Mail", "EltaRen" };

        private static readonly ConcurrentDictionary<Type, object> Instances = new ConcurrentDictionary<Type, object>();

        [STAThread]
        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(Call(line));
                }
            }
        }

        public static string Call(string line)
        {
            try
            {
                JArray call = JArray.Parse(line);
                string name = (string)call[0];
                Type type = Plugins.Select(plugin => Assembly.Load(plugin).GetType(name)).FirstOrDefault(found => found != null);
                if (type == null)
                {
                    throw new TypeLoadException("No such class: " + name);
                }
                int count = call.Count - 2;
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).FirstOrDefault(m =>
                    m.Name == (string)call[1] && m.GetParameters().Length >= count && m.GetParameters().Skip(count).All(p => p.IsOptional));
                if (method == null)
                {
                    throw new MissingMethodException(name, (string)call[1]);
                }
                object target = method.IsStatic ? null : Instances.GetOrAdd(type, Activator.CreateInstance);
                object[] args = method.GetParameters().Select((p, i) => i >= count ? p.DefaultValue
                    : p.ParameterType == typeof(string) && call[i + 2] is JContainer ? call[i + 2].ToString(Formatting.None)
                    : call[i + 2].ToObject(p.ParameterType)).ToArray();
                object result = method.Invoke(target, args);
                return result as string ?? JsonConvert.SerializeObject(result);
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException.Message;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
