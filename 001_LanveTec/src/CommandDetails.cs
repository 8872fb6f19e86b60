/*
 * Plain property classes: DefinedGroups holds a list of NamedgroupProperties, each a named group
 * with atom details, poses, inside and outside flags, a radius and an ID.
 */
using System.Collections.Generic;

namespace LanveTec
{
    public class DefinedGroups
    {
        public List<NamedgroupProperties> namedgroups { get; set; }
    }

    public class NamedgroupProperties
    {
        public string name { get; set; }
        public List<string> atomDetails { get; set; }
        public List<string> atomPose { get; set; }
        public bool inside { get; set; }
        public bool outside { get; set; }
        public double radius { get; set; }
        public int groupID { get; set; }
    }
 
}
