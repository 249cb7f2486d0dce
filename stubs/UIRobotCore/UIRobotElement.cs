// Stand-in for the elements of the product's UIRobotCore engine: an element of the JSON desktop that
// reads the document again on each call and writes each change back, so that the next call, in this
// process or another, sees it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UIRobotCore
{
    public interface IUIRobotElement : IDisposable
    {
        object UiElementGetChildren(string option);
        bool UiElementGetCheck(string option);
        void UiElementSetCheck(bool bCheck, string option);
        object UiElementGetSelect(string sMode, string option);
        void UiElementSetSelect(string arrItem, string sMode, string option);
        string UiElementGetAttribute(string sAttribute, string option);
        void UiElementSetAttribute(string sAttribute, string sValue, string option);
        string UiElementGetValue(string option);
        void UiElementSetValue(string sValue, string option);
        object UiElementGetRect(string sRelative, string option);
        void UiElementScreenShot(string sFile, string sMode, string option);
    }

    internal class UIRobotElement : IUIRobotElement
    {
        private readonly string path;

        public UIRobotElement(string path)
        {
            this.path = path;
        }

        private T Read<T>(string option, Func<JObject, T> read)
        {
            return OptionalArgs.Delayed(option, () => read((JObject)Desktop.Load().SelectToken(path)));
        }

        private void Change(string option, Action<JObject> change)
        {
            OptionalArgs.Delayed(option, () =>
            {
                JObject root = Desktop.Load();
                change((JObject)root.SelectToken(path));
                Desktop.Save(root);
                return true;
            });
        }

        public object UiElementGetChildren(string option)
        {
            return Read(option, element => new JArray(Desktop.Children(element).Select(Desktop.Selector)).ToString(Formatting.None));
        }

        public bool UiElementGetCheck(string option)
        {
            return Read(option, element => (bool)element["checked"]);
        }

        public void UiElementSetCheck(bool bCheck, string option)
        {
            Change(option, element => element["checked"] = bCheck);
        }

        public object UiElementGetSelect(string sMode, string option)
        {
            return Read(option, element =>
            {
                JArray selected = element["selected"] as JArray ?? new JArray();
                if (sMode == "text")
                {
                    return new JArray(selected.Select(index => element["items"][(int)index])).ToString(Formatting.None);
                }
                if (sMode == "index")
                {
                    return selected.ToString(Formatting.None);
                }
                throw new ArgumentException("Unknown mode: " + sMode);
            });
        }

        // arrItem is one item, or a JSON array of items, by text or by index.
        public void UiElementSetSelect(string arrItem, string sMode, string option)
        {
            Change(option, element =>
            {
                JArray items = (JArray)element["items"];
                JArray wanted = arrItem.StartsWith("[") ? JArray.Parse(arrItem) : new JArray(arrItem);
                element["selected"] = new JArray(wanted.Select(item =>
                {
                    int index;
                    if (sMode == "text")
                    {
                        index = items.Select(text => (string)text).ToList().IndexOf((string)item);
                    }
                    else if (sMode == "index")
                    {
                        index = (int)item;
                    }
                    else
                    {
                        throw new ArgumentException("Unknown mode: " + sMode);
                    }
                    if (index < 0 || index >= items.Count)
                    {
                        throw new ArgumentException("No such item: " + item);
                    }
                    return index;
                }));
            });
        }

        public string UiElementGetAttribute(string sAttribute, string option)
        {
            return Read(option, element =>
            {
                JToken value = element[sAttribute];
                return value == null ? null : value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
            });
        }

        public void UiElementSetAttribute(string sAttribute, string sValue, string option)
        {
            Change(option, element => element[sAttribute] = sValue);
        }

        public string UiElementGetValue(string option)
        {
            return Read(option, element => (string)element["value"]);
        }

        public void UiElementSetValue(string sValue, string option)
        {
            Change(option, element => element["value"] = sValue);
        }

        // The rect on the screen, or relative to the parent's rect.
        public object UiElementGetRect(string sRelative, string option)
        {
            return Read(option, element =>
            {
                JObject rect = (JObject)element["rect"].DeepClone();
                if (sRelative == "parent")
                {
                    JObject parentRect = element.Parent?.Parent?.Parent?["rect"] as JObject;
                    if (parentRect != null)
                    {
                        rect["x"] = (int)rect["x"] - (int)parentRect["x"];
                        rect["y"] = (int)rect["y"] - (int)parentRect["y"];
                    }
                }
                else if (sRelative != "screen")
                {
                    throw new ArgumentException("Unknown relative: " + sRelative);
                }
                return rect.ToString(Formatting.None);
            });
        }

        // No renderer here: a blank PNG of the element's size.
        public void UiElementScreenShot(string sFile, string sMode, string option)
        {
            Read(option, element =>
            {
                if (sMode != "content")
                {
                    throw new ArgumentException("Unknown mode: " + sMode);
                }
                using (Bitmap image = new Bitmap((int)element["rect"]["width"], (int)element["rect"]["height"]))
                {
                    image.Save(sFile, ImageFormat.Png);
                }
                return true;
            });
        }

        public void Dispose()
        {
        }
    }
}
