/*
 * Exposes UI-automation actions to COM clients, with each call building a fresh UIRobot and
 * handing the work to it; the class keeps no fields, so no state is shared between calls. Most
 * element methods follow one shape. They parse option into OptionalArgs and reject an empty
 * selector or negative delays. They then locate the element with FindElement and run the operation
 * inside a using block that disposes it. Failures become exceptions whose text comes from
 * StringResWapper resource keys. When bContinueOnError is set, validation and not-found failures,
 * and in most methods the operation's own error, instead end in a neutral value: false, "", "[]"
 * or "{}", or a plain return for void methods.
 */
using System;
using System.Runtime.InteropServices;
using UIRobotCore;
using System.Text.RegularExpressions;
using EltaRen;

namespace UiElement
{
/// <summary>
/// With ClassInterfaceType.None on the next attribute line, COM clients reach only the members
/// declared in UiElementAuto_Interface, so a new public method here is not callable through COM
/// until it is added there with its own DispId.
/// </summary>
[ComSourceInterfaces(typeof(UiElementAuto_Interface))]
[Guid("B06A1E9E-735B-4F72-B65B-A110A3563F48"), ClassInterface(ClassInterfaceType.None)]
public class UiElementAuto : UiElementAuto_Interface
{
    /// <summary>
    /// Returns a fixed version string; it is not read from the assembly.
    /// </summary>
    public string Version()
    {
        return "1.1.1.1";
    }

    /// <summary>
    /// Find and FindAll do no local validation and catch nothing: selector and option go straight
    /// to UIRobot, so its errors reach the COM caller unchanged and bContinueOnError is never
    /// consulted here.
    /// </summary>
    public object Find(string strElementSelector, string option = null)
    {
        UIRobot r = new UIRobot();
        return r.UiElementFind(strElementSelector, option);
    }

    public object FindAll(string strElementSelector, string option = null)
    {
        UIRobot r = new UIRobot();
        return r.UiElementFindAll(strElementSelector, option);
    }

    public bool Exists(string strElementSelector, string option = null)
    {
		// OptionalArgs is built from option before any check, so bContinueOnError is known for
		// every early exit; the same option string is still forwarded to UIRobot as it was
		// received.
		OptionalArgs oArgs = new OptionalArgs(option);
		// The literal "{}" counts as empty alongside null and "", so a selector with no fields is
		// refused before any search.
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return false;
			}
			else
			{
				// The message is "Exception in UiElement.Exists," followed by the resource text,
				// or by "Selector empty." when the lookup throws or yields nothing.
				throw new ArgumentException("Exception in UiElement.Exists," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		// Only the sign of the delays is checked here, and it is checked after the selector, so
		// with both inputs bad the selector error is the one reported.
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return false;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.Exists," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        // Exists does not call FindElement, and exceptions from UiElementExists are not caught, so
        // they propagate even when bContinueOnError is set.
        bool res = r.UiElementExists(strElementSelector, option);
        return res;
	}

    public object GetChildren(string strElementSelector, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				// The neutral result of GetChildren is the string "[]", not an empty collection
				// object.
				return "[]";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetChildren," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "[]";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetChildren," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        // The using block disposes the found element on every exit, including the early returns
        // and throws inside it.
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            // A null from FindElement is treated as not found; this is the third failure checked,
            // after selector and delay validation.
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "[]";
                }
                else
                {
                    // This is a plain Exception rather than ArgumentException, so a caller can
                    // tell a lookup failure from bad arguments by its type.
                    throw new Exception("Exception in UiElement.GetChildren," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            // No try surrounds this call, so an exception from UiElementGetChildren leaves the
            // using block, disposing elemRoot, and reaches the caller whatever bContinueOnError
            // says.
            object res = elemRoot.UiElementGetChildren(option);
            return res;
        }
    }

    /// <summary>
    /// Every handled failure returns false, so with bContinueOnError set a caller cannot tell a
    /// failed read from an unchecked element.
    /// </summary>
    public bool GetCheck(string strElementSelector, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return false;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetCheck," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return false;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetCheck," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}

        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return false;
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetCheck," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                bool res = elemRoot.UiElementGetCheck(option);
                return res;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    // The resource key supplies the text when it resolves; e.Message is only the
                    // fallback default, so the original error text appears only when the resource
                    // lookup yields nothing. The same rule holds for each rewrapped operation
                    // error below.
                    throw new Exception("Exception in UiElement.GetCheck," + StringResWapper.TryGetString("UiElement/StringGetCheckExp", e.Message));
                }
            }
        }
		// Reached only when UiElementGetCheck threw and bContinueOnError is set, because every
		// other path returns or throws inside the using block.
		return false;
	}

	/// <summary>
	/// bCheck defaults to true, so a call with just a selector asks for the checked state.
	/// </summary>
	public void SetCheck(string strElementSelector, bool bCheck = true, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetCheck," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetCheck," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return;
                }
                else
                {
                    throw new Exception("Exception in UiElement.SetCheck," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                elemRoot.UiElementSetCheck(bCheck, option);
                return;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.SetCheck," + StringResWapper.TryGetString("UiElement/StringSetCheckExp", e.Message));
                }
            }
        }
        // Reached only after a swallowed UiElementSetCheck exception.
        return;
    }

    /// <summary>
    /// sMode (default "text") is passed to UiElementGetSelect without checking; handled failures
    /// give an empty string, while success returns whatever object UIRobot yields.
    /// </summary>
    public object GetSelect(string strElementSelector, string sMode = "text", string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetSelect," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetSelect," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "";
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetSelect," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                object res = elemRoot.UiElementGetSelect(sMode, option);
                return res;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.GetSelect," + StringResWapper.TryGetString("UiElement/StringGetSelectExp", e.Message));
                }
            }
        }
        return "";
    }

    /// <summary>
    /// arrItem is taken as one string and must be non-empty; it is checked between the selector and
    /// the delays, so with several bad inputs the selector error wins, then the item error.
    /// </summary>
    public void SetSelect(string strElementSelector, string arrItem, string sMode = "text", string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetSelect," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (arrItem == null || arrItem.Length == 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetSelect," + StringResWapper.TryGetString("UiElement/StringItemsEmpty", "arrItem empty."));
			}
		}
		
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetSelect," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
		
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return;
                }
                else
                {
                    throw new Exception("Exception in UiElement.SetSelect," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                elemRoot.UiElementSetSelect(arrItem, sMode, option);
                return;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.SetSelect," + StringResWapper.TryGetString("UiElement/StringSetSelectExp", e.Message));
                }
            }
        }
        return;
    }

    public string GetAttribute(string strElementSelector, string sAttribute, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetAttribute," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		// sAttribute must be non-empty and is checked before the delays, so an empty name is
		// reported even when a delay is also negative.
		if (sAttribute == null || sAttribute.Length == 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetAttribute," + StringResWapper.TryGetString("UiElement/StringAttrNameEmpty", "sAttribute empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetAttribute," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "";
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetAttribute," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            string res = null;
            try
            {
                res = elemRoot.UiElementGetAttribute(sAttribute, option);
            }
            catch (Exception)
            {
                // Any read failure is folded into null, so the original exception text is lost and
                // the StringAttrNotExist error is raised in its place.
                res = null;
            }
            // A null result, whether returned or from a caught exception, gives "" with
            // bContinueOnError and an error otherwise; an empty string from UIRobot is not null
            // and is returned as is.
            if (res == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "";
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetAttribute," + StringResWapper.TryGetString("UiElement/StringAttrNotExist", "Attribute not exist."));
                }
            }
            return res;
        }
    }

    /// <summary>
    /// sValue is not validated, so null or empty values reach UiElementSetAttribute; only the
    /// selector, the attribute name and the delays are checked.
    /// </summary>
    public void SetAttribute(string strElementSelector, string sAttribute, string sValue, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetAttribute," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (sAttribute == null || sAttribute.Length == 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetAttribute," + StringResWapper.TryGetString("UiElement/StringAttrNameEmpty", "sAttribute empty."));
			}
		}
		
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetAttribute," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
		
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return;
                }
                else
                {
                    throw new Exception("Exception in UiElement.SetAttribute," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                elemRoot.UiElementSetAttribute(sAttribute, sValue, option);
                return;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.SetAttribute," + StringResWapper.TryGetString("UiElement/StringSetAttrExp", e.Message));
                }
            }
        }
        return;
    }

    /// <summary>
    /// Every handled failure returns "", so with bContinueOnError set an empty field and a failed
    /// read look the same to the caller.
    /// </summary>
    public string GetValue(string strElementSelector, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetValue," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetValue," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "";
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetValue," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                string res = elemRoot.UiElementGetValue(option);
                return res;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.GetValue," + StringResWapper.TryGetString("UiElement/StringGetValExp", e.Message));
                }
            }
        }
        return "";
    }

    /// <summary>
    /// sValue is forwarded to UiElementSetValue without any check here.
    /// </summary>
    public void SetValue(string strElementSelector, string sValue, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetValue," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.SetValue," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
		
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return;
                }
                else
                {
                    throw new Exception("Exception in UiElement.SetValue," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                elemRoot.UiElementSetValue(sValue, option);
                return;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.SetValue," + StringResWapper.TryGetString("UiElement/StringSetValExp", e.Message));
                }
            }
        }
        return;
    }

    /// <summary>
    /// sRelative (default "parent") is passed through unchecked; handled failures return the string
    /// "{}" rather than "[]" or "".
    /// </summary>
    public object GetRect(string strElementSelector, string sRelative = "parent", string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return "{}";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetRect," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "{}";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.GetRect," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return "{}";
                }
                else
                {
                    throw new Exception("Exception in UiElement.GetRect," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                object res = elemRoot.UiElementGetRect(sRelative, option);
                return res;
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.GetRect," + StringResWapper.TryGetString("UiElement/StringGetRectExp", e.Message));
                }
            }
        }
        return "{}";
    }

    /// <summary>
    /// Checks run in a fixed order: selector, delays, empty sFile, then path syntax. All of them
    /// run before FindElement, so a bad file path is refused without waiting on the element search.
    /// </summary>
    public void ScreenShot(string strElementSelector, string sFile, string sMode = "content", string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}" )
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
		
		// An empty name would also match the pattern below, because its character run may be zero
		// long, so this separate check is what rejects it.
		if (sFile == null || sFile.Length == 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringImagePathErr", "sFile empty."));
			}
		}
		
		// Accepts an optional drive prefix such as C:\ followed by any run of characters other
		// than / : * ? " < > | and comma. For example "C:\shots\a.png" and "shots\a.png" pass,
		// while "C:/a.png" fails on its colon. The extension is not checked.
		Regex imageReg = new Regex("^([a-zA-Z]:\\\\)?[^\\/\\:\\*\\?\\\"\\<\\>\\|\\,]*$");
		Match imageMh = imageReg.Match(sFile);
		if (!imageMh.Success)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringImagePathErr", "File path error."));
			}
		}
		
        UIRobot r = new UIRobot();
        using (IUIRobotElement elemRoot = r.FindElement(strElementSelector, 30000))  //timeout in milliseconds
        {
            if (elemRoot == null)
            {
                if (oArgs.bContinueOnError)
                {
                    return;
                }
                else
                {
                    throw new Exception("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringElementNotFound", "Element not found."));
                }
            }
            try
            {
                // There is no return inside this try; after a swallowed error the method simply
                // leaves the using block and ends.
                elemRoot.UiElementScreenShot(sFile, sMode, option);
            }
            catch (Exception e)
            {
                if (!oArgs.bContinueOnError)
                {
                    throw new Exception("Exception in UiElement.ScreenShot," + StringResWapper.TryGetString("UiElement/StringImageSaveExp", e.Message));
                }
            }
        }
    }

    /// <summary>
    /// FindElement is skipped and UiElementDataScrap resolves the selector itself, so there is no
    /// not-found branch here; objExtractMetaData is forwarded as a string without validation.
    /// </summary>
    public object DataScrap(string strElementSelector, string objExtractMetaData, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}" )
		{
			if (oArgs.bContinueOnError)
			{
				return "[]";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.DataScrap," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		
		if (oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return "[]";
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.DataScrap," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
		
        UIRobot r = new UIRobot();
        try
        {
            object res = r.UiElementDataScrap(strElementSelector, objExtractMetaData, option);
            return res;
        }
        catch (Exception e)
        {
            if (!oArgs.bContinueOnError)
            {
                throw new Exception("Exception in UiElement.DataScrap," + StringResWapper.TryGetString("UiElement/StringDataScrapExp", e.Message));
            }
        }
        // Returned only after a swallowed extraction error with bContinueOnError set.
        return "[]";
    }

    /// <summary>
    /// timeOut (default 1000) is validated alongside the delays, so 0 passes and only negatives are
    /// refused; as in DataScrap, the element search is left to UIRobot.UiElementWait.
    /// </summary>
    public void Wait(string strElementSelector, string sMode = "show", int timeOut = 1000, string option = null)
    {
		OptionalArgs oArgs = new OptionalArgs(option);
		if (strElementSelector == null || strElementSelector.Length == 0 || strElementSelector == "{}")
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.Wait," + StringResWapper.TryGetString("UiElement/StringSelectorEmpty", "Selector empty."));
			}
		}
		
		if (timeOut < 0 || oArgs.iDelayBefore < 0 || oArgs.iDelayAfter < 0)
		{
			if (oArgs.bContinueOnError)
			{
				return;
			}
			else
			{
				throw new ArgumentException("Exception in UiElement.Wait," + StringResWapper.TryGetString("UiElement/StringParamsErr", "params error."));
			}
		}
        UIRobot r = new UIRobot();
        try
        {
            r.UiElementWait(strElementSelector, sMode, timeOut, option);
        }
        catch (Exception e)
        {
            if (!oArgs.bContinueOnError)
            {
                throw new Exception("Exception in UiElement.Wait," + StringResWapper.TryGetString("UiElement/StringWaitExp", e.Message));
            }
        }
    }
}
}
