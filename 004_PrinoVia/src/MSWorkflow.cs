/*
 * Holds one workflow's name, position date, metafile template and a table of replacement values.
 */
using System.Collections;

namespace PrinoVia
{
    public class MSWorkflow
    {
        public string workflowName { get; set; }
        public string positionDate { get; set; }
        public string metafileTemplate { get; set; }
        public Hashtable replaceAttributes { get; set; }
    }
}
