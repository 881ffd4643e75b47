using System.Collections.Generic;

namespace SOLRETOR.Data
{
    /// <summary>
    /// The look-up rules that read the same look-up source.
    /// </summary>
    public class LookUpRulesGroup
    {
        public LookUpRulesGroup()
        {
            LookUpRules = new List<LookUpRule>();
        }

        public List<LookUpRule> LookUpRules { get; set; }
    }
}
