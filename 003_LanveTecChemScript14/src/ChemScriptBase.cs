using System;
using System.Runtime.InteropServices;

namespace LanveTec.ChemScript22 {

/// <summary>
/// Base of the proxies: the native pointer and whether this proxy owns the native object. A
/// derived proxy deletes its own native object in Dispose and then calls this one.
/// </summary>
public class ChemScriptBase : IDisposable {
  internal HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ChemScriptBase(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public virtual void Dispose() {
    GC.SuppressFinalize(this);
  }
}

/// <summary>
/// Hands the native pointer of a proxy to the PINVOKE calls; null gives a zero pointer.
/// </summary>
public class CppWrapper {
  internal static HandleRef getCPtr(ChemScriptBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

public class NormOptions : ChemScriptBase {
  internal NormOptions(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class StructureData : ChemScriptBase {
  internal StructureData(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class SearchOptions : ChemScriptBase {
  internal SearchOptions(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class SearchQuery : ChemScriptBase {
  internal SearchQuery(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class StringVector : ChemScriptBase {
  internal StringVector(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class Dictionary_String_String : ChemScriptBase {
  internal Dictionary_String_String(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

public class AtomsMapVector : ChemScriptBase {
  internal AtomsMapVector(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }
}

}
