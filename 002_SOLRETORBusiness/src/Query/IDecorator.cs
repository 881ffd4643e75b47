namespace SOLRETOR.Business.Query
{
    public enum QueryFieldValueFormat
    {
        EscapeText, // Escape string with quotes, e.g. #TEXT --> TEXT
        PreserveFormatting, // Use original string value, e.g. #TEXT_ --> #TEXT_
        FormatAsTag, // Format with HTML sharps, e.g. #TEXT --> <TEXT>
        UnescapeText, // convert &gt; and &lt; etc into > and <
    }

    /// <summary>
    /// Renders a query part as text; the ToString methods of the query classes go through it.
    /// </summary>
    public interface IDecorator
    {
        string Decorate<T>(T decoratee);
    }
}
