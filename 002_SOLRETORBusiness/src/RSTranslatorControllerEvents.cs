/*
 * Declares an empty public class with no members or behaviour.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business
{
    public class RSTranslatorControllerEvents
    {

    }
}
