/*
 * Declares managed views of two Office COM interfaces. Through them, the host asks the add-in for
 * ribbon markup by ribbon identifier and passes in the control that raised a callback. The runtime
 * supplies each member's body.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

namespace LanveTec.EvneRex.Interop.RibbonExtensibility
{
	[ComImport]
        [Guid("000C0396-0000-0000-C000-000000000046")]
        [TypeLibType((short)0x1040)]
        public interface IRibbonExtensibility
        {
            /// <summary>
            /// The identifier and the returned markup both cross COM as BSTR strings.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
        }
	[ComImport, TypeLibType((short)0x1040), Guid("000C0395-0000-0000-C000-000000000046")]
	public interface IRibbonControl
	{
		/// <summary>
		/// Read-only identifier of the control that raised the callback.
		/// </summary>
		[DispId(1)]
		String Id { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get; }
	}

}
