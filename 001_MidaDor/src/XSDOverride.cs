namespace MidaDor
{
    /// <summary>
    /// Represents an override to a node within an XSD file.
    /// This override will be to one and only one element, and may also contain a parent element used to ID the
    /// proper target element.
    /// </summary>
    public struct XsdOverride
    {
        /// <summary>
        /// As a struct, assignment copies all five values, so editing a copy leaves the original
        /// unchanged.
        /// </summary>
        public string ParentElement { get; set; }

        public string TargetElement { get; set; }

        public string ElementAttr { get; set; }

        public string Operation { get; set; }

        public string NewValue { get; set; }
    }
}
