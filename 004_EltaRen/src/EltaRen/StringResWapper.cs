/*
 * Looks up a resource string by key path, falling back to strDefault when the native lookup throws
 * or yields null or empty text.
 */
using System;

namespace EltaRen
{
    public class StringResWapper
    {
        public static string TryGetString(string strPath, string strDefault = "")
        {
            try
            {
                String strResult = Plugin.GetString(strPath);
                if (!string.IsNullOrEmpty(strResult))
                {
                    return strResult;
                }
            }
            catch (Exception)
            {
            }
            return strDefault;
        }
    }
}
