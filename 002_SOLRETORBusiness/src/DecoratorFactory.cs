using System;
using System.Collections.Generic;

namespace SOLRETOR.Business
{
    /// <summary>
    /// Used to create decorator on item
    /// </summary>
    class DecoratorFactory
    {
        /// <summary>
        /// Register itemtype and decorator type
        /// </summary>
        static Dictionary<Type, Type> _decorators = new Dictionary<Type, Type>();
        /// <summary>
        /// Registers the decorator.
        /// </summary>
        /// <param name="decortype">Type of the decor.</param>
        /// <param name="decoratee">The decoratee.</param>
        public static void RegisterDecorator(Type decortype,Type decoratee)
        {
            // A later registration for the same decoratee type replaces the earlier one, so each
            // item type maps to exactly one decorator.
            _decorators[decoratee] = decortype;
        }
        public static IDecorator GetDecorator(Object decoratee)
        {
            // Lookup uses the exact runtime type, so subclasses of a registered type are not
            // matched; an unregistered type throws KeyNotFoundException.
            return (IDecorator)Activator.CreateInstance(_decorators[decoratee.GetType()]);
        }
    }
}
