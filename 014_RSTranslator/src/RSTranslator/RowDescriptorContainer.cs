/*
 * Keeps a string-keyed map of per-row records, each holding a counter and a list of rule names.
 * Reading an unknown key through the indexer creates and stores an empty record, so callers can
 * increment the counter or append names without checking first. Enumeration yields the stored
 * key/record pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSTranslator
{
    public class RowDescriptorContainer
    {
        private Dictionary<string, RowDescriptor> descriptorDic;

        public RowDescriptorContainer()
        {
            descriptorDic = new Dictionary<string, RowDescriptor>();
        }

        /// <summary>
        /// Each id gets its own fresh record; a repeated id simply replaces the earlier one.
        /// </summary>
        public RowDescriptorContainer(List<string> ids)
        {
            descriptorDic = new Dictionary<string, RowDescriptor>();
            foreach (var id in ids)
            {
                descriptorDic[id] = new RowDescriptor();
            }
        }

        public RowDescriptor this[string key]
        {
            get
            {
                // This getter has a side effect: any key that is looked up becomes part of the
                // enumerated set afterwards.
                if (!descriptorDic.Keys.Contains(key))
                {
                    descriptorDic[key] = new RowDescriptor();
                }

                return descriptorDic[key];
            }
            set
            {
                descriptorDic[key] = value;
            }
        }

        public Dictionary<string, RowDescriptor>.Enumerator GetEnumerator()
        {
            return this.descriptorDic.GetEnumerator();
        }

        public class RowDescriptor
        {
            public int Counter { get; set; }
            public List<string> RuleNames { get; set; }

            public RowDescriptor()
            {
                Counter = 0;
                RuleNames = new List<string>();
            }
        }
    }
}
