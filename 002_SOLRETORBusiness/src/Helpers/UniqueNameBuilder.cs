/*
 * Hands out the names field_0, field_1 and so on from one static counter shared by every caller.
 */
namespace SOLRETOR.Business.Helpers
{
    public class UniqueNameBuilder
    {
        static int counter;

        public static string BuildUniqueName(string baseName)
        {
            return "field_" + counter++;
        }
    }
}
