/*
 * Returns a value picked from the first matching attribute on a type, searching inherited
 * attributes too, and default(TValue) when there is no such attribute.
 */
using System;
using System.Linq;

namespace SOLRETOR.Business
{

    public static class AttributeExtensions
    {
        public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            TAttribute att = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
            if (att != null)
            {
                return valueSelector(att);
            }

            return default(TValue);
        }
    }


}
