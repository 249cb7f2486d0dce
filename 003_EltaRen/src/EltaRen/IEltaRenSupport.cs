/*
 * Declares a COM contract that outside callers reach by late binding, with every call naming a
 * target window by its IntPtr handle. Two members turn a point or a selector string into a string
 * identifier, and most of the others take an identifier back as szCacheId to read values or to
 * change state. Results come back as strings rather than typed objects.
 */
using System;
using System.Runtime.InteropServices;

namespace EltaRen
{
    /// <summary>
    /// Being IDispatch-only, clients call these members through IDispatch::Invoke by DispId rather
    /// than by vtable slot, so the order of members here does not matter but their DispId values
    /// do.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("F734E042-F06A-473E-A127-32B1425D215F")]
    internal interface IEltaRenSupport
    {

        /// <summary>
        /// Each DispId is the number a client invokes, so renumbering a member or reusing a number
        /// sends existing callers to a different method; string results are marshaled as BSTR.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ElementRectFromPoint(IntPtr hWnd, Int32 x, Int32 y);

        /// <summary>
        /// Takes two coordinate pairs, x and y plus x0 and y0, where ElementRectFromPoint takes
        /// only one.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ElementCacheIdFromPoint(IntPtr hWnd, Int32 x, Int32 y, Int32 x0, Int32 y0);

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ElementCacheIdFromSelector(IntPtr hWnd, string szSelector);

        [DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementSelector(IntPtr hWnd, string szCacheId);

        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementParentId(IntPtr hWnd, string szCacheId);

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementItems(IntPtr hWnd, string szCacheId);

        [DispId(7)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementSelectedItems(IntPtr hWnd, string szCacheId, Int32 iMode);

        [DispId(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementTextInfo(IntPtr hWnd, string szCacheId);

        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementValue(IntPtr hWnd, string szCacheId);

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementChildren(IntPtr hWnd, string szCacheId);

        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementChecked(IntPtr hWnd, string szCacheId);

        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetRectangleFromElem(IntPtr hWnd, string szCacheId);

        [DispId(14)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementAttribute(IntPtr hWnd, string szCacheId, string attrName);

        /// <summary>
        /// Members with no return attribute return nothing to the caller, and their bool parameters
        /// use the default COM interface marshaling, which is VARIANT_BOOL.
        /// </summary>
        [DispId(15)]
        void ClickElement(IntPtr hWnd, string szCacheId, bool bAsync);

        [DispId(16)]
        void SetElementChecked(IntPtr hWnd, string szCacheId, bool bChecked, bool bAsync);

        [DispId(17)]
        void SetElementFocus(IntPtr hWnd, string szCacheId);

        [DispId(18)]
        void SetElementSelectedItems(IntPtr hWnd, string szCacheId, string szItemText, Int32 iMode);

        [DispId(20)]
        void SetElementValue(IntPtr hWnd, string szCacheId, string value, bool bAppend);

        [DispId(21)]
        void SetElementAttribute(IntPtr hWnd, string szCacheId, string attrName, string attrValue);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetElementCss(IntPtr hWnd, string szCacheId, string cssName);

        [DispId(23)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string OnFindExtractPattern(IntPtr hWnd, string customId1, string customId2);

        [DispId(24)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string OnExtractDataByPattern(IntPtr hWnd, string rootCustomId, bool isTable, string sColumns);

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string OnGetTableInfo(IntPtr hWnd, string customId);
    }
}
