// Stand-in for the product's UIRobotCore UI automation engine, which drives other programs' windows:
// only what UiElement.UiElementAuto calls. Its desktop is a JSON document named by the setting
// UIROBOT_DESKTOP: a tree of elements, each a JSON object of its properties, its children under
// "children". A selector is a JSON object; an element matches when each field of the selector equals
// the element's field of that name; depth first, first match wins.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UIRobotCore
{
    public class OptionalArgs
    {
        public bool bContinueOnError;
        public int iDelayBefore;
        public int iDelayAfter;

        public OptionalArgs(string option)
        {
            JObject args = string.IsNullOrEmpty(option) ? new JObject() : JObject.Parse(option);
            bContinueOnError = (bool?)args["bContinueOnError"] ?? false;
            iDelayBefore = (int?)args["iDelayBefore"] ?? 0;
            iDelayAfter = (int?)args["iDelayAfter"] ?? 0;
        }

        // Runs a call between the waits the option asks for.
        internal static T Delayed<T>(string option, Func<T> call)
        {
            OptionalArgs args = new OptionalArgs(option);
            Thread.Sleep(args.iDelayBefore);
            T result = call();
            Thread.Sleep(args.iDelayAfter);
            return result;
        }
    }

    internal static class Desktop
    {
        public static JObject Load()
        {
            return JObject.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("UIROBOT_DESKTOP")));
        }

        public static void Save(JObject root)
        {
            File.WriteAllText(Environment.GetEnvironmentVariable("UIROBOT_DESKTOP"), root.ToString());
        }

        public static IEnumerable<JObject> Children(JObject element)
        {
            return (element["children"] as JArray ?? new JArray()).OfType<JObject>();
        }

        public static IEnumerable<JObject> Find(JObject root, string selector)
        {
            JObject wanted = JObject.Parse(selector);
            return All(root).Where(element => wanted.Properties().All(field => JToken.DeepEquals(field.Value, element[field.Name])));
        }

        private static IEnumerable<JObject> All(JObject element)
        {
            return new[] { element }.Concat(Children(element).SelectMany(All));
        }

        // A selector that finds the element again: all its fields but its children.
        public static JObject Selector(JObject element)
        {
            JObject selector = (JObject)element.DeepClone();
            selector.Remove("children");
            return selector;
        }
    }

    public class UIRobot
    {
        // Reads the desktop again until done, or until the time is out (false then).
        private static bool Until(int timeout, Func<JObject, bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done(Desktop.Load()))
            {
                if (watch.ElapsedMilliseconds >= timeout)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public IUIRobotElement FindElement(string selector, int timeout)
        {
            JObject element = null;
            return Until(timeout, root => (element = Desktop.Find(root, selector).FirstOrDefault()) != null) ? new UIRobotElement(element.Path) : null;
        }

        public bool UiElementExists(string selector, string option)
        {
            return OptionalArgs.Delayed(option, () => Desktop.Find(Desktop.Load(), selector).Any());
        }

        public object UiElementDataScrap(string selector, string metadata, string option)
        {
            return OptionalArgs.Delayed(option, () =>
            {
                JObject element = Desktop.Find(Desktop.Load(), selector).FirstOrDefault();
                if (element == null)
                {
                    throw new ArgumentException("Element not found.");
                }
                JArray fields = JArray.Parse(metadata);
                return new JArray(Desktop.Children(element).Select(row => new JArray(fields.Select(field => row[(string)field] ?? JValue.CreateNull())))).ToString(Formatting.None);
            });
        }

        // The selector of the first match, "{}" where there is none.
        public object UiElementFind(string selector, string option)
        {
            return OptionalArgs.Delayed(option, () => Desktop.Find(Desktop.Load(), selector).Select(Desktop.Selector).FirstOrDefault()?.ToString(Formatting.None) ?? "{}");
        }

        public object UiElementFindAll(string selector, string option)
        {
            return OptionalArgs.Delayed(option, () => new JArray(Desktop.Find(Desktop.Load(), selector).Select(Desktop.Selector)).ToString(Formatting.None));
        }

        // Returns once the element is there ("show") or gone ("hide").
        public void UiElementWait(string selector, string sMode, int timeout, string option)
        {
            if (sMode != "show" && sMode != "hide")
            {
                throw new ArgumentException("Unknown mode: " + sMode);
            }
            OptionalArgs.Delayed(option, () => Until(timeout, root => Desktop.Find(root, selector).Any() == (sMode == "show"))
                ? true : throw new TimeoutException("Wait timed out."));
        }
    }
}
