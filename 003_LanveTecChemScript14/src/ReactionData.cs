using System;
using System.Runtime.InteropServices;

namespace LanveTec.ChemScript22 {

/// <summary>
/// A reaction. Its Components are the reactants followed by the products, each a ChemicalData.
/// </summary>
public class ReactionData : ChemicalData {
  internal ReactionData(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }

  /// <summary>
  /// Null when the data holds no reaction. The wrapper is non-owning, like ChemicalData.LoadData.
  /// </summary>
  public static new ReactionData LoadData(string data) {
    IntPtr cPtr = ChemScriptPINVOKE.ReactionData_LoadData(data);
    ReactionData ret = (cPtr == IntPtr.Zero) ? null : new ReactionData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The products of the reaction as one structure.
  /// </summary>
  public ChemicalData Products {
    get {
      IntPtr cPtr = ChemScriptPINVOKE.ReactionData_Products_get(swigCPtr);
      ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

  public ChemicalDataVector Components {
    get {
      ChemicalDataVector ret = new ChemicalDataVector(ChemScriptPINVOKE.ReactionData_Components_get(swigCPtr), false);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }
}

public class ChemicalDataVector : ChemScriptBase {
  internal ChemicalDataVector(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }

  public ChemicalData this[int index] {
    get {
      IntPtr cPtr = ChemScriptPINVOKE.ChemicalDataVector_getitem(swigCPtr, index);
      ChemicalData ret = (cPtr == IntPtr.Zero) ? null : new ChemicalData(cPtr, false);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }
}

public class IntVector : ChemScriptBase {
  internal IntVector(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }

  ~IntVector() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          ChemScriptPINVOKE.delete_IntVector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public int Count {
    get {
      int ret = ChemScriptPINVOKE.IntVector_size(swigCPtr);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

  public int this[int index] {
    get {
      int ret = ChemScriptPINVOKE.IntVector_getitem(swigCPtr, index);
      if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }
}

/// <summary>
/// Enumerates a combinatorial reaction: its generic components are the reactants that carry an
/// R-group.
/// </summary>
public class CombiChem : ChemScriptBase {
  internal CombiChem(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {
  }

  public CombiChem(ReactionData reaction) : this(ChemScriptPINVOKE.new_CombiChem(CppWrapper.getCPtr(reaction)), true) {
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
  }

  ~CombiChem() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          ChemScriptPINVOKE.delete_CombiChem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Positions in GenericReaction().Components of the generic components. The vector is owned.
  /// </summary>
  public IntVector GenericComponents() {
    IntVector ret = new IntVector(ChemScriptPINVOKE.CombiChem_GenericComponents(swigCPtr), true);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The reaction for one reactant of each generic component (in the order of GenericComponents):
  /// each generic component replaced by its reactant, and each product built with the reactants'
  /// substituents in place of its R-groups. Null when a reactant does not fit its generic component.
  /// </summary>
  public ReactionData Enumerate(params ChemicalData[] reactants) {
    IntPtr cPtr = ChemScriptPINVOKE.CombiChem_Enumerate(swigCPtr, Array.ConvertAll(reactants, r => CppWrapper.getCPtr(r).Handle));
    ReactionData ret = (cPtr == IntPtr.Zero) ? null : new ReactionData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public ReactionData GenericReaction() {
    IntPtr cPtr = ChemScriptPINVOKE.CombiChem_GenericReaction(swigCPtr);
    ReactionData ret = (cPtr == IntPtr.Zero) ? null : new ReactionData(cPtr, false);
    if (ChemScriptPINVOKE.SWIGPendingException.Pending) throw ChemScriptPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
