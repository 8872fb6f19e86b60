/*
 * Description attribute that looks up its text in the add-in's resources by key at construction.
 * An unknown key gives a null description.
 */
using System;
using System.ComponentModel;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    [Serializable]
    public class LocalizableDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string resourceKey)
            : base(global::LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.ResourceManager.GetString(resourceKey))
        { }
    }
}
