/*
 * Keeps a static map from a node type to the decorator type that formats it, and creates a new
 * decorator for each request.
 */
using System;
using System.Collections.Generic;

namespace SOLRETOR.Business.Query
{
	public class DecoratorFactory
	{
		static Dictionary<Type, Type> _decorators = new Dictionary<Type, Type>();

		public static void RegisterDecorator(Type decortype, Type decoratee)
		{
			_decorators[decoratee] = decortype;
		}

		public static IDecorator GetDecorator(object decoratee)
		{
			return Activator.CreateInstance(_decorators[decoratee.GetType()]) as IDecorator;
		}
	}
}
