/*
 * Process exit codes: zero means success, and one to four mark distinct kinds of failure.
 */
namespace RSTranslator
{
    public static class ReturnValues
    { 
        public const int OK = 0,
        ARGUMENTSERROR = 1,
        PROCESSINGERROR = 2,
        NOENOUGHDATAERROR = 3,
        EXECUTIONERROR = 4;
    }

}
