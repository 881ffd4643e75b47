/*
 * Registers one decorator type for each query node type; GetDecorator fails for any node type that
 * has not been registered.
 */
namespace SOLRETOR.Business.Query
{
  public class DecoratorFactoryInitializer
  {
    /// <summary>
    /// Register arguments are (decorator, node type); calling this again only overwrites the same
    /// entries.
    /// </summary>
    public static void InitializeFactory()
    {
      DecoratorFactory.RegisterDecorator(typeof(FilterDecorator), typeof(QueryFilterClause));
      DecoratorFactory.RegisterDecorator(typeof(FilterExpressionDecorator), typeof(QueryFilterExpression));
      DecoratorFactory.RegisterDecorator(typeof(FieldDecorator), typeof(QueryFieldClause));
      DecoratorFactory.RegisterDecorator(typeof(FieldListDecorator), typeof(QueryFieldList));
    }
  }
}
