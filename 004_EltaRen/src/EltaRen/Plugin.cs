/*
 * Calls the native GetString export of LuaApi.dll with an ASCII, NUL-terminated key path and
 * decodes the returned zero-terminated bytes as UTF-8.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EltaRen
{
    public class Plugin
    {
        [DllImport("LuaApi.dll", EntryPoint = "GetString", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetString(byte[] lpPath);


        public static string GetString(String strPath)
        {
            IntPtr strPtr = GetString(Encoding.ASCII.GetBytes(strPath + "\0"));
            int iLen = 0;
            // Measures the native string by scanning to its first zero byte; the copy below runs
            // back-to-front and leaves out the terminator.
            while (System.Runtime.InteropServices.Marshal.ReadByte(strPtr + iLen) != 0)
            {
                iLen++;
            }
            byte[] arrChars = new byte[iLen];
            iLen--;
            while (iLen >= 0)
            {
                arrChars[iLen] = System.Runtime.InteropServices.Marshal.ReadByte(strPtr + iLen);
                iLen--;
            }
            return Encoding.UTF8.GetString(arrChars);
        }
    }
}
