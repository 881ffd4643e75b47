/*
 * Adds an IsNull check that can be called on any object, even a null reference.
 */
namespace SOLRETOR.Business.Helpers
{
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }
    }
}
