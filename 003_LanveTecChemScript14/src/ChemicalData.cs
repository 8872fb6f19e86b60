/*
 * Wraps a native chemical-data object in a managed class. Every method and property passes
 * swigCPtr to a ChemScriptPINVOKE entry point, then checks SWIGPendingException.Pending and
 * rethrows any error the native call recorded, so that check must follow each call before its
 * result is used. The static factories and the methods that return objects turn a zero pointer
 * into null and otherwise wrap the pointer without taking ownership of it. Dispose, also reached
 * from the finalizer, deletes the native object only when this wrapper owns it and then resets the
 * handle to zero. The string indexer is shorthand for the named data-item methods.
 */
using System;
using System.Runtime.InteropServices;

namespace LanveTec.ChemScript22 {


/// <summary>
/// swigCPtr and swigCMemOwn, inherited from ChemScriptBase, decide which native object each call
/// acts on and whether Dispose deletes it.
/// </summary>
public class ChemicalData : ChemScriptBase {
	/// <summary>
	/// Internal, so only this assembly can wrap a raw pointer; cMemoryOwn true makes this wrapper
	/// the one that calls delete_ChemicalData in Dispose.
	/// </summary>
	internal ChemicalData(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
	}

	/// <summary>
	/// Runs Dispose for instances the caller never disposed; an explicitly disposed instance has
	/// already suppressed finalization, so this does not run twice.
	/// </summary>
	~ChemicalData() {
	  Dispose();
	}

  public override void Dispose() {
    // Locking the instance keeps two concurrent Dispose calls from both passing the handle check
    // and deleting the same native object.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete call so a repeated Dispose cannot reach
          // delete_ChemicalData a second time.
          swigCMemOwn = false;
          ChemScriptPINVOKE.delete_ChemicalData(swigCPtr);
        }
        // With a zero handle, later Dispose calls skip this block, and any method called
        // afterwards passes a zero handle to the native side.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      // The base class is disposed only after the native object has been released, still inside
      // the lock.
      base.Dispose();
    }
  }

  public static ChemicalData LoadFile(string filePath, string mimeType) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_LoadFile__SWIG_0(filePath, mimeType);
    // A zero pointer becomes null, so callers must null-check; ownership is false, so disposing
    // the result clears its handle without calling delete_ChemicalData.
    ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
    // The pending check comes after wrapping: if the native call recorded an exception, it is
    // thrown and ret is discarded.
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses its own native entry point and passes no mimeType; the managed side fills in no default.
  /// </summary>
  public static ChemicalData LoadFile(string filePath) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_LoadFile__SWIG_1(filePath);
    ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes the content itself as a string rather than a file path; null and ownership rules match
  /// LoadFile.
  /// </summary>
  public static ChemicalData LoadData(string data, string mimeType) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_LoadData__SWIG_0(data, mimeType);
    ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static ChemicalData LoadData(string data) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_LoadData__SWIG_1(data);
    ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// base64encode is forwarded unchanged; the returned string comes straight from the native call.
  /// </summary>
  public string WriteData(string mimeType, bool base64encode) {
    string ret = ChemScriptPINVOKE.ChemicalData_WriteData__SWIG_0(swigCPtr, mimeType, base64encode);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string WriteData(string mimeType) {
    string ret = ChemScriptPINVOKE.ChemicalData_WriteData__SWIG_1(swigCPtr, mimeType);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The bool result reports the native outcome, while native errors still surface as exceptions
  /// through the pending check.
  /// </summary>
  public bool WriteFile(string file, string format) {
    bool ret = ChemScriptPINVOKE.ChemicalData_WriteFile__SWIG_0(swigCPtr, file, format);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool WriteFile(string file) {
    bool ret = ChemScriptPINVOKE.ChemicalData_WriteFile__SWIG_1(swigCPtr, file);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string Formula(bool balanceReaction) {
    string ret = ChemScriptPINVOKE.ChemicalData_Formula__SWIG_0(swigCPtr, balanceReaction);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string Formula() {
    string ret = ChemScriptPINVOKE.ChemicalData_Formula__SWIG_1(swigCPtr);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each of the three overloads calls a distinct native entry point, so an omitted version or mode
  /// is never supplied by the managed code.
  /// </summary>
  public string CanonicalCode(int version, int mode) {
    string ret = ChemScriptPINVOKE.ChemicalData_CanonicalCode__SWIG_0(swigCPtr, version, mode);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string CanonicalCode(int version) {
    string ret = ChemScriptPINVOKE.ChemicalData_CanonicalCode__SWIG_1(swigCPtr, version);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string CanonicalCode() {
    string ret = ChemScriptPINVOKE.ChemicalData_CanonicalCode__SWIG_2(swigCPtr);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Clear() {
    ChemScriptPINVOKE.ChemicalData_Clear(swigCPtr);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// opts is handed over as its native pointer through CppWrapper.getCPtr; the shorter overloads
  /// drop the trailing arguments and call separate entry points.
  /// </summary>
  public bool NormalizeStructure(NormOptions opts, int version) {
    bool ret = ChemScriptPINVOKE.ChemicalData_NormalizeStructure__SWIG_0(swigCPtr, CppWrapper.getCPtr(opts), version);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool NormalizeStructure(NormOptions opts) {
    bool ret = ChemScriptPINVOKE.ChemicalData_NormalizeStructure__SWIG_1(swigCPtr, CppWrapper.getCPtr(opts));
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool NormalizeStructure() {
    bool ret = ChemScriptPINVOKE.ChemicalData_NormalizeStructure__SWIG_2(swigCPtr);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Static and needing no instance, it wraps the returned list without ownership and yields null
  /// on a zero pointer.
  /// </summary>
  public static StringVector MimeTypes() {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_MimeTypes();
    StringVector ret = (cPtr == IntPtr.Zero) ? null : new StringVector(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// timeout is passed through unchanged; its unit is not defined on the managed side.
  /// </summary>
  public bool ContainsSubstructure(StructureData dest, int timeout) {
    bool ret = ChemScriptPINVOKE.ChemicalData_ContainsSubstructure__SWIG_0(swigCPtr, CppWrapper.getCPtr(dest), timeout);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool ContainsSubstructure(StructureData dest) {
    bool ret = ChemScriptPINVOKE.ChemicalData_ContainsSubstructure__SWIG_1(swigCPtr, CppWrapper.getCPtr(dest));
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The resulting SearchQuery does not own its native object, matching the other wrappers returned
  /// here.
  /// </summary>
  public SearchQuery CreateSearchQuery(SearchOptions options) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_CreateSearchQuery__SWIG_0(swigCPtr, CppWrapper.getCPtr(options));
    SearchQuery ret = (cPtr == IntPtr.Zero) ? null : new SearchQuery(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public SearchQuery CreateSearchQuery() {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_CreateSearchQuery__SWIG_1(swigCPtr);
    SearchQuery ret = (cPtr == IntPtr.Zero) ? null : new SearchQuery(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// target is passed by its native pointer and the double comes back unchanged from the native
  /// call.
  /// </summary>
  public double Tanimoto(ChemicalData target) {
    double ret = ChemScriptPINVOKE.ChemicalData_Tanimoto(swigCPtr, CppWrapper.getCPtr(target));
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This is also the setter behind the string indexer below.
  /// </summary>
  public void SetDataItem(string propertyName, string propertyValue) {
    ChemScriptPINVOKE.ChemicalData_SetDataItem(swigCPtr, propertyName, propertyValue);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
  }

  public string GetDataItem(string propertyName) {
    string ret = ChemScriptPINVOKE.ChemicalData_GetDataItem(swigCPtr, propertyName);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Dictionary_String_String GetDataItems() {
    // Unlike the other pointer-returning members, this wraps the result without a zero check and
    // without ownership.
    Dictionary_String_String ret = new Dictionary_String_String(ChemScriptPINVOKE.ChemicalData_GetDataItems(swigCPtr), false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void RemoveDataItem(string propertyName) {
    ChemScriptPINVOKE.ChemicalData_RemoveDataItem(swigCPtr, propertyName);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
  }

  public void ClearDataItems() {
    ChemScriptPINVOKE.ChemicalData_ClearDataItems(swigCPtr);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns null on a zero pointer; otherwise an AtomsMapVector that does not own its native data.
  /// </summary>
  public AtomsMapVector AtomByAtomSearch(ChemicalData target, SearchOptions options) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_AtomByAtomSearch__SWIG_0(swigCPtr, CppWrapper.getCPtr(target), CppWrapper.getCPtr(options));
    AtomsMapVector ret = (cPtr == IntPtr.Zero) ? null : new AtomsMapVector(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public AtomsMapVector AtomByAtomSearch(ChemicalData target) {
    IntPtr cPtr = ChemScriptPINVOKE.ChemicalData_AtomByAtomSearch__SWIG_1(swigCPtr, CppWrapper.getCPtr(target));
    AtomsMapVector ret = (cPtr == IntPtr.Zero) ? null : new AtomsMapVector(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Name, FormulaHTML, IsEmpty, Smiles and CDXBase64 are read-only, and each getter is a fresh
  /// native call with no caching.
  /// </summary>
  public string Name { 
    get {
      string ret = ChemScriptPINVOKE.ChemicalData_Name_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }
  
  public string FormulaHTML { 
    get {
      string ret = ChemScriptPINVOKE.ChemicalData_FormulaHTML_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }
  
  public bool IsEmpty { 
    get {
      bool ret = ChemScriptPINVOKE.ChemicalData_IsEmpty_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }
  
  /// <summary>
  /// ID is the only property with a setter, and both accessors do the pending-exception check.
  /// </summary>
  public int ID { 
    set {
      ChemScriptPINVOKE.ChemicalData_ID_set(swigCPtr, value);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = ChemScriptPINVOKE.ChemicalData_ID_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }
  
  public string Smiles { 
    get {
      string ret = ChemScriptPINVOKE.ChemicalData_Smiles_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }
  
  public string CDXBase64 { 
    get {
      string ret = ChemScriptPINVOKE.ChemicalData_CDXBase64_get(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

    /// <summary>
    /// Dictionary-style access: x["k"] = "v" calls SetDataItem("k", "v"), and x["k"] returns
    /// GetDataItem("k").
    /// </summary>
    public string this[string key] {
	    set {
	      SetDataItem(key, value);
    }
    get	{
      return GetDataItem(key);
    }
  }
}

}
