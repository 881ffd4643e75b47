/*
 * Carries two project-level flags, post-processing and unique-holdings generation. The constructor
 * sets both once, because both setters are private.
 */
namespace SOLRETOR.Business
{
    public class RSTranslatorProjectLevelSettings
    {
        public RSTranslatorProjectLevelSettings(bool postProcessingEnabled, bool generateUniqueHoldings)
        {
            PostProcessingEnabled = postProcessingEnabled;
            GenerateUniqueHoldings = generateUniqueHoldings;
        }
        public bool PostProcessingEnabled { get; private set; }
        public bool GenerateUniqueHoldings { get; private set; }
    }
}
