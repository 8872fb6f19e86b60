/*
 * Holds two static strings read once from ChemScriptPINVOKE when the class is first initialized.
 */
namespace LanveTec.ChemScript22 {
public class ChemScript {

  public static readonly string CHEMSCRIPT_REF_MUTEX = ChemScriptPINVOKE.CHEMSCRIPT_REF_MUTEX_get();
  public static readonly string CHEMSCRIPT_OBJHELPER_MUTEX = ChemScriptPINVOKE.CHEMSCRIPT_OBJHELPER_MUTEX_get();
}

}
