/*
 * Checks each custom bucket of a layer for two mappings, the dimension name and the bucket value,
 * and adds one Error for each that is missing, so a bucket missing both gives two issues. Buckets
 * that cannot be deleted get the predefined wording, but the severity is the same. The issues are
 * layer-wide, with no working position, and use the bucket name as their path.
 */
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  public class GlobalCustomBucketNotMappedValidationRule : BaseStateLayerMappingValidationRule
  {
    private const string GLOBAL_OBLIGATORY_CUSTOM_BUCKET_ITEM_HAS_NO_KEY_DEFINED = "A Predefined Custom Bucket Item has no \"customDimensionName\" field defined";
    private const string GLOBAL_OBLIGATORY_CUSTOM_BUCKET_ITEM_HAS_NO_VALUE_DEFINED = "A Predefined Custom Bucket item has no \"customBucketValue\" field defined";
    private const string GLOBAL_CUSTOM_BUCKET_ITEM_HAS_NO_KEY_DEFINED = "A Custom Bucket Item has no \"customDimensionName\" field defined";
    private const string GLOBAL_CUSTOM_BUCKET_ITEM_HAS_NO_VALUE_DEFINED = "A Custom Bucket item has no \"customBucketValue\" field defined";

    /// <summary>
    /// The position is ignored because buckets are checked per layer.
    /// </summary>
    public override void Validate(Business.StateLayers.StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult)
    {
      Validate(stateLayer, validationResult);
    }

    public override void Validate(Business.StateLayers.StateLayer stateLayer, MappingValidationResult validationResult)
    {
      var customBuckets = stateLayer.GetCustomBuckets();
      foreach (var bucket in customBuckets)
      {
        // This chooses only the message text; both kinds of bucket are reported as Error.
        bool isObligatory = !bucket.CanBeDeleted;

        // The two checks are independent, so a missing dimension does not stop the value check
        // below.
        if (!stateLayer.IsCustomBucketItemMapped(bucket, CustomBucketNodeType.CustomBucketDimension))
        {
          string issueDescription = isObligatory ? GLOBAL_OBLIGATORY_CUSTOM_BUCKET_ITEM_HAS_NO_KEY_DEFINED : GLOBAL_CUSTOM_BUCKET_ITEM_HAS_NO_KEY_DEFINED;

          var validationIssue = new MappingValidationIssue(
            stateLayer.LayerType,
            null,
            MappingValidationIssueType.Error,
            MappingValidationIssueSource.GlobalCustomBucketItem,
            issueDescription)
                            {
                              GlobalCustomBucketItem = bucket,
                              PathToIssueItem = bucket.CustomBucketName
                            };
          validationResult.AddValidationIssue(validationIssue);
        }

        // Example: a deletable bucket with a mapped dimension but no mapped value adds one Error
        // with the non-predefined value message.
        if (!stateLayer.IsCustomBucketItemMapped(bucket, CustomBucketNodeType.CustomBucketValue))
        {
          string issueDescription = isObligatory ? GLOBAL_OBLIGATORY_CUSTOM_BUCKET_ITEM_HAS_NO_VALUE_DEFINED : GLOBAL_CUSTOM_BUCKET_ITEM_HAS_NO_VALUE_DEFINED;

          var validationIssue = new MappingValidationIssue(
            stateLayer.LayerType,
            null,
            MappingValidationIssueType.Error,
            MappingValidationIssueSource.GlobalCustomBucketItem,
            issueDescription)
                            {
                              GlobalCustomBucketItem = bucket,
                              PathToIssueItem = bucket.CustomBucketName
                            };
          validationResult.AddValidationIssue(validationIssue);
        }
      }
    }
  }
}
