// STAND-IN for COM's reference counting of the Office and component objects, not real COM: under
// Mono, Marshal.ReleaseComObject and FinalReleaseComObject throw for any object that is not a COM
// object. Mono looks its internal calls up first among those registered with mono_add_internal_call
// (exported by the mono executable), so Register puts two of its own in place before any method
// calling them is compiled: Marshal.IsComObject answers true for the objects of the stand-in
// assemblies (Excel, Office, stdole, Word, ChemFinder, MolServer, ChemDraw), and
// ReleaseComObjectInternal answers 0, no reference left.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	internal static class ComObjects
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		private delegate bool IsComObjectCall(IntPtr obj);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int ReleaseCall(IntPtr obj);

		private static readonly string[] StandInAssemblies =
		{
			"Microsoft.Office.Interop.Excel", "office", "stdole", "Microsoft.Office.Interop.Word",
			"LanveTec.EvneRex.Interop.ChemFinder", "LanveTec.EvneRex.Interop.MolServer", "LanveTec.EvneRex.Interop.ChemDrawControl",
		};

		// Kept here so the collector never frees the functions Mono calls.
		private static IsComObjectCall _isComObject;
		private static ReleaseCall _release;

		[DllImport("__Internal")]
		private static extern void mono_add_internal_call(string name, IntPtr method);

		[DllImport("__Internal")]
		private static extern IntPtr mono_object_get_class(IntPtr obj);

		[DllImport("__Internal")]
		private static extern IntPtr mono_class_get_image(IntPtr klass);

		[DllImport("__Internal")]
		private static extern IntPtr mono_image_get_name(IntPtr image);

		/// <summary> Registers the two internal calls once; outside Mono (real COM) it does nothing. </summary>
		internal static void Register()
		{
			if (_isComObject != null || Type.GetType("Mono.Runtime") == null)
				return;
			_isComObject = IsComObject;
			_release = obj => 0;
			mono_add_internal_call("System.Runtime.InteropServices.Marshal::IsComObject", Marshal.GetFunctionPointerForDelegate(_isComObject));
			mono_add_internal_call("System.Runtime.InteropServices.Marshal::ReleaseComObjectInternal", Marshal.GetFunctionPointerForDelegate(_release));
		}

		/// <summary> Whether the object (Mono's own pointer to it) is of a type of the stand-in assemblies. </summary>
		private static bool IsComObject(IntPtr obj)
		{
			if (obj == IntPtr.Zero)
				return false;
			string image = Marshal.PtrToStringAnsi(mono_image_get_name(mono_class_get_image(mono_object_get_class(obj))));
			return Array.IndexOf(StandInAssemblies, image) >= 0;
		}
	}
}
