/*
 * Defines two attributes for methods. One tags a method with the COEA driver type it targets and
 * the other with a method name string. AllowMultiple is false, so each can appear at most once per
 * method.
 */
using System;
using LanveTec.EvneRex.Interop.CoreChemistry;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    class COEAPropertyAttribute : Attribute
    {
        public Services.COEADriverType TargetDriver { get; private set; }
        public COEAPropertyAttribute(Services.COEADriverType target)
        {
            TargetDriver = target;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    class COEAMethodNameAttribute : Attribute
    {
        public string MethodName { get; private set; }
        public COEAMethodNameAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }
}
