// STAND-IN for the maker's native ChemScript library that 003's proxies reach through
// ChemScriptPINVOKE. It is not that library: it is managed code compiled into 003's assembly, over
// the small shared chemistry model (stubs/Chemistry). A native object is a managed object behind a
// GCHandle; errors become SWIG's pending exception, as the proxies expect. Structures load from
// molfile or RXN text, or from "CDX" (base64 of that text); a reaction's generic components are
// its reactants that carry an R-group, and enumerating it builds its products from the reactants'
// substituents. The canonical code is the model's plain (non-canonical) SMILES, normalising
// changes nothing, and the Tanimoto score is the model's (over its path fingerprint).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Stubs.Chemistry;

namespace LanveTec.ChemScript22 {

class ChemScriptPINVOKE {

  internal class SWIGPendingException {
    [ThreadStatic] static Exception pending;

    public static bool Pending { get { return pending != null; } }

    /// <summary>
    /// A second Set silently replaces an exception that is still pending. SWIG's generated class
    /// does not do this: it throws an ApplicationException when an earlier pending exception was
    /// never retrieved.
    /// </summary>
    public static void Set(Exception e) {
      pending = e;
    }

    public static Exception Retrieve() {
      Exception e = pending;
      pending = null;
      return e;
    }
  }

  /// <summary> A native object: a managed object reached through one GCHandle. </summary>
  class Native {
    IntPtr ptr;

    public IntPtr Ptr { get { return ptr != IntPtr.Zero ? ptr : (ptr = GCHandle.ToIntPtr(GCHandle.Alloc(this))); } }

    public void Delete() {
      if (ptr != IntPtr.Zero) GCHandle.FromIntPtr(ptr).Free();
      ptr = IntPtr.Zero;
    }
  }

  class Data : Native {
    public Structure S = new Structure(new Molecule());
    public Dictionary<string, string> Items = new Dictionary<string, string>();
    public int ID;
    public List<Data> Components;
  }

  class Items<T> : Native {
    public List<T> List = new List<T>();
  }

  class Combi : Native {
    public Data Reaction;
  }

  static T Of<T>(HandleRef h) where T : Native {
    if (h.Handle == IntPtr.Zero) throw new NullReferenceException("The native object is null.");
    return (T)GCHandle.FromIntPtr(h.Handle).Target;
  }

  static T Call<T>(Func<T> f) {
    try {
      return f();
    } catch (Exception e) {
      SWIGPendingException.Set(e);
      return default(T);
    }
  }

  static void Call(Action f) {
    Call<bool>(() => { f(); return true; });
  }

  static readonly string[] mimeTypes = { "chemical/x-cdx", "chemical/x-mdl-molfile", "chemical/x-mdl-molfile-v3000", "chemical/x-mdl-rxn", "chemical/x-mdl-rxn-v3000", "chemical/x-daylight-smiles", "chemical/x-name" };

  /// <summary> Molfile or RXN text, or base64 "CDX" of it; null if neither holds a structure. </summary>
  static Structure Parse(string data) {
    if (data == null) return null;
    if (!data.Contains("M  END")) {
      try {
        data = Encoding.ASCII.GetString(Convert.FromBase64String(data.Trim()));
      } catch (FormatException) {
        return null;
      }
    }
    return MolText.Parse(data);
  }

  static IntPtr Load(string data) {
    Structure s = Parse(data);
    return s == null ? IntPtr.Zero : new Data { S = s }.Ptr;
  }

  static string Write(Structure s, string mime) {
    switch ((mime ?? "").ToLowerInvariant()) {
      case "chemical/x-cdx": case "cdx": case "chemical/x-mdl-molfile": case "mol": case "chemical/x-mdl-rxn": case "rxn":
        return MolText.Write(s, false);
      case "chemical/x-mdl-molfile-v3000": case "chemical/x-mdl-rxn-v3000":
        return MolText.Write(s, true);
      case "chemical/x-daylight-smiles": case "smiles": case "smi":
        return s.Smiles();
      case "chemical/x-name": case "name":
        return s.Name;
      default:
        throw new NotSupportedException("The format " + mime + " is not supported.");
    }
  }

  static string WriteData(HandleRef p, string mime, bool base64) {
    string text = Write(Of<Data>(p).S, mime);
    return base64 ? Convert.ToBase64String(Encoding.ASCII.GetBytes(text)) : text;
  }

  static bool WriteFile(HandleRef p, string file, string format) {
    File.WriteAllText(file, Write(Of<Data>(p).S, format ?? Path.GetExtension(file).TrimStart('.')));
    return true;
  }

  public static string CHEMSCRIPT_REF_MUTEX_get() { return "ChemScriptRefMutex"; }
  public static string CHEMSCRIPT_OBJHELPER_MUTEX_get() { return "ChemScriptObjHelperMutex"; }

  public static void delete_ChemicalData(HandleRef p) { Call(() => Of<Data>(p).Delete()); }

  public static IntPtr ChemicalData_LoadFile__SWIG_0(string file, string mime) { return Call(() => Load(File.ReadAllText(file))); }
  public static IntPtr ChemicalData_LoadFile__SWIG_1(string file) { return Call(() => Load(File.ReadAllText(file))); }
  public static IntPtr ChemicalData_LoadData__SWIG_0(string data, string mime) { return Call(() => Load(data)); }
  public static IntPtr ChemicalData_LoadData__SWIG_1(string data) { return Call(() => Load(data)); }

  public static string ChemicalData_WriteData__SWIG_0(HandleRef p, string mime, bool base64) { return Call(() => WriteData(p, mime, base64)); }
  public static string ChemicalData_WriteData__SWIG_1(HandleRef p, string mime) { return Call(() => WriteData(p, mime, false)); }
  public static bool ChemicalData_WriteFile__SWIG_0(HandleRef p, string file, string format) { return Call(() => WriteFile(p, file, format)); }
  public static bool ChemicalData_WriteFile__SWIG_1(HandleRef p, string file) { return Call(() => WriteFile(p, file, null)); }

  public static string ChemicalData_Formula__SWIG_0(HandleRef p, bool balance) { return Call(() => Of<Data>(p).S.Formula(null)); }
  public static string ChemicalData_Formula__SWIG_1(HandleRef p) { return Call(() => Of<Data>(p).S.Formula(null)); }
  public static string ChemicalData_CanonicalCode__SWIG_0(HandleRef p, int version, int mode) { return Call(() => Of<Data>(p).S.Smiles()); }
  public static string ChemicalData_CanonicalCode__SWIG_1(HandleRef p, int version) { return Call(() => Of<Data>(p).S.Smiles()); }
  public static string ChemicalData_CanonicalCode__SWIG_2(HandleRef p) { return Call(() => Of<Data>(p).S.Smiles()); }

  public static void ChemicalData_Clear(HandleRef p) { Call(() => Of<Data>(p).S = new Structure(new Molecule())); }

  public static bool ChemicalData_NormalizeStructure__SWIG_0(HandleRef p, HandleRef opts, int version) { return Call(() => !Of<Data>(p).S.IsEmpty); }
  public static bool ChemicalData_NormalizeStructure__SWIG_1(HandleRef p, HandleRef opts) { return Call(() => !Of<Data>(p).S.IsEmpty); }
  public static bool ChemicalData_NormalizeStructure__SWIG_2(HandleRef p) { return Call(() => !Of<Data>(p).S.IsEmpty); }

  public static IntPtr ChemicalData_MimeTypes() { return Call(() => { var v = new Items<string>(); v.List.AddRange(mimeTypes); return v.Ptr; }); }

  public static bool ChemicalData_ContainsSubstructure__SWIG_0(HandleRef p, HandleRef dest, int timeout) { return Call(() => Of<Data>(p).S.Merged.Contains(Of<Data>(dest).S.Merged, false)); }
  public static bool ChemicalData_ContainsSubstructure__SWIG_1(HandleRef p, HandleRef dest) { return Call(() => Of<Data>(p).S.Merged.Contains(Of<Data>(dest).S.Merged, false)); }

  /// <summary> The query is the structure itself. </summary>
  public static IntPtr ChemicalData_CreateSearchQuery__SWIG_0(HandleRef p, HandleRef options) { return Call(() => new Data { S = Of<Data>(p).S }.Ptr); }
  public static IntPtr ChemicalData_CreateSearchQuery__SWIG_1(HandleRef p) { return Call(() => new Data { S = Of<Data>(p).S }.Ptr); }

  public static double ChemicalData_Tanimoto(HandleRef p, HandleRef target) {
    return Call(() => Of<Data>(p).S.Merged.Tanimoto(Of<Data>(target).S.Merged));
  }

  public static void ChemicalData_SetDataItem(HandleRef p, string name, string value) { Call(() => Of<Data>(p).Items[name] = value); }
  public static string ChemicalData_GetDataItem(HandleRef p, string name) { return Call(() => { string v; return Of<Data>(p).Items.TryGetValue(name, out v) ? v : null; }); }
  public static IntPtr ChemicalData_GetDataItems(HandleRef p) { return Call(() => { var v = new Items<KeyValuePair<string, string>>(); v.List.AddRange(Of<Data>(p).Items); return v.Ptr; }); }
  public static void ChemicalData_RemoveDataItem(HandleRef p, string name) { Call(() => Of<Data>(p).Items.Remove(name)); }
  public static void ChemicalData_ClearDataItems(HandleRef p) { Call(() => Of<Data>(p).Items.Clear()); }

  /// <summary> Maps of this structure's atoms onto the target's; empty when it does not occur there. </summary>
  public static IntPtr ChemicalData_AtomByAtomSearch__SWIG_0(HandleRef p, HandleRef target, HandleRef options) { return ChemicalData_AtomByAtomSearch__SWIG_1(p, target); }
  public static IntPtr ChemicalData_AtomByAtomSearch__SWIG_1(HandleRef p, HandleRef target) {
    return Call(() => {
      var v = new Items<int[]>();
      int[] map = Of<Data>(target).S.Merged.Match(Of<Data>(p).S.Merged, false);
      if (map != null) v.List.Add(map);
      return v.Ptr;
    });
  }

  public static string ChemicalData_Name_get(HandleRef p) { return Call(() => Of<Data>(p).S.Name); }

  public static string ChemicalData_FormulaHTML_get(HandleRef p) { return Call(() => Of<Data>(p).S.FormulaHtml()); }

  public static bool ChemicalData_IsEmpty_get(HandleRef p) { return Call(() => Of<Data>(p).S.IsEmpty); }
  public static int ChemicalData_ID_get(HandleRef p) { return Call(() => Of<Data>(p).ID); }
  public static void ChemicalData_ID_set(HandleRef p, int id) { Call(() => Of<Data>(p).ID = id); }
  public static string ChemicalData_Smiles_get(HandleRef p) { return Call(() => Of<Data>(p).S.Smiles()); }
  public static string ChemicalData_CDXBase64_get(HandleRef p) { return Call(() => Convert.ToBase64String(Encoding.ASCII.GetBytes(MolText.Write(Of<Data>(p).S, false)))); }

  /// <summary> Null unless the data holds a reaction. </summary>
  public static IntPtr ReactionData_LoadData(string data) {
    return Call(() => {
      Structure s = Parse(data);
      return s == null || !s.IsReaction ? IntPtr.Zero : new Data { S = s }.Ptr;
    });
  }

  public static IntPtr ReactionData_Components_get(HandleRef p) {
    return Call(() => {
      Data r = Of<Data>(p);
      if (r.Components == null)
        r.Components = r.S.Components.Select(m => new Data { S = new Structure(m) }).ToList();
      var v = new Items<Data>();
      v.List.AddRange(r.Components);
      return v.Ptr;
    });
  }

  public static IntPtr ChemicalDataVector_getitem(HandleRef p, int index) { return Call(() => Of<Items<Data>>(p).List[index].Ptr); }

  public static void delete_IntVector(HandleRef p) { Call(() => Of<Items<int>>(p).Delete()); }
  public static int IntVector_size(HandleRef p) { return Call(() => Of<Items<int>>(p).List.Count); }
  public static int IntVector_getitem(HandleRef p, int index) { return Call(() => Of<Items<int>>(p).List[index]); }

  public static IntPtr new_CombiChem(HandleRef reaction) { return Call(() => new Combi { Reaction = Of<Data>(reaction) }.Ptr); }
  public static void delete_CombiChem(HandleRef p) { Call(() => Of<Combi>(p).Delete()); }

  public static IntPtr CombiChem_GenericComponents(HandleRef p) {
    return Call(() => {
      Structure s = Of<Combi>(p).Reaction.S;
      var v = new Items<int>();
      v.List.AddRange(Enumerable.Range(0, s.Reactants.Count).Where(i => s.Reactants[i].Atoms.Any(a => a.IsRGroup)));
      return v.Ptr;
    });
  }

  public static IntPtr CombiChem_GenericReaction(HandleRef p) { return Call(() => Of<Combi>(p).Reaction.Ptr); }

  /// <summary>
  /// The generic reaction with its generic components replaced by the reactants and its products
  /// built from their substituents (Stubs.Chemistry: RGroups, Substitution); null when a reactant
  /// does not fit its generic component.
  /// </summary>
  public static IntPtr CombiChem_Enumerate(HandleRef p, IntPtr[] reactants) {
    return Call(() => {
      Structure generic = Of<Combi>(p).Reaction.S;
      var made = new Structure { IsReaction = true };
      var groups = new Dictionary<int, Substituent>();
      int k = 0;
      foreach (Molecule component in generic.Reactants) {
        if (!component.Atoms.Any(a => a.IsRGroup)) {
          made.Reactants.Add(component);
          continue;
        }
        Molecule reactant = Of<Data>(new HandleRef(null, reactants[k++])).S.Merged;
        SortedDictionary<int, Substituent> found = RGroups.Decompose(reactant, component);
        if (found == null) return IntPtr.Zero;
        foreach (var group in found) groups[group.Key] = group.Value;
        made.Reactants.Add(reactant);
      }
      foreach (Molecule product in generic.Products) {
        Molecule built = Substitution.Build(product, groups);
        if (built == null) return IntPtr.Zero;
        made.Products.Add(built);
      }
      return new Data { S = made }.Ptr;
    });
  }

  /// <summary> The products of a reaction as one structure of several components. </summary>
  public static IntPtr ReactionData_Products_get(HandleRef p) {
    return Call(() => {
      var products = new Structure();
      products.Reactants.AddRange(Of<Data>(p).S.Products);
      return new Data { S = products }.Ptr;
    });
  }
}

}
