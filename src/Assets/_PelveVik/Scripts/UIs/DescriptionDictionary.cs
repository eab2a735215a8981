using System.Collections.Generic;

namespace DALRARA.SwitchBlade
{
    public class DescriptionDictionary : IDescriptionDictionary
    {
        public Dictionary<string, string> DescDictionary { get; set; }
    }
}
