/*
 * Serializable data classes for MOL2 ligand templates: a collection of per-ligand templates, each
 * with header lines, bond lines and a list of per-atom entries made of short string fields.
 */
using System;
using System.Collections.Generic;


namespace LanveTec
{
    [Serializable]
    public class Mol2LigandTemplates
    {
        public List<Mol2Template> mol2Template { get; set; }

    }

    [Serializable]
    public class Mol2Template
    {
        public string ligNm { get; set; }
        public string[] header { get; set; }
        public string[] bond { get; set; }
        public List<Mol2AtomTemplate> mTmp;
    }

    [Serializable]
    public class Mol2AtomTemplate
    {
        public string uAtNm { get; set; }
        public string aIdx { get; set; }
        public string aNm { get; set; }
        public string aTp { get; set; }
    }
}
