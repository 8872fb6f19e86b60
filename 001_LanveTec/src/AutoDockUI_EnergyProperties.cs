/*
 * Serializable records for docking energies. EnergyProperties holds one entry's binding,
 * intermolecular, electrostatic, internal, torsional and unbound terms, together with its model,
 * group and name. LigandsEnergy wraps a list of them.
 */
using System;
using System.Collections.Generic;

namespace LanveTec
{
    [Serializable]
    public class EnergyProperties
    {
        public string model { get; set; }
        public string group { get; set; }
        public string name { get; set; }
        public double binding { get; set; }
        public double intermolecular { get; set; }
        public double electrostatic { get; set; }
        public double intern { get; set; }
        public double torsional { get; set; }
        public double unbound { get; set; }
    }
    [Serializable]
    public class LigandsEnergy
    {
        public List<EnergyProperties> Energy { get; set; }
    }
}
