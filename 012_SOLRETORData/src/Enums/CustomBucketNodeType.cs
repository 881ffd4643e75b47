namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Node of the global custom buckets tree. Each bucket has a name node with a dimension (key)
    /// node and a value node below it.
    /// </summary>
    public enum CustomBucketNodeType
    {
        /// <summary>The root node that holds all global custom buckets.</summary>
        GlobalCustomBucket = 0,
        /// <summary>The bucket itself, shown by its name.</summary>
        CustomBucketName = 1,
        /// <summary>The dimension (key) side, the CustomDimension* columns.</summary>
        CustomBucketDimension = 2,
        /// <summary>The value side, the CustomBucketValue* columns.</summary>
        CustomBucketValue = 3
    }
}
