namespace RSTranslator
{
    public enum ReturnValues
    { 
        OK = 0,
        ConfigError = 1,
        InternalError = 2,
        EmptyPositions = 3,
        ErrorsDuringProcessing = 4
    }

}
