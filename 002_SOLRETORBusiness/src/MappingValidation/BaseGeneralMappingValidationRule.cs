/*
 * Contract for rules that check the whole controller state, adding issues to a shared result.
 */
using SOLRETOR.Data;

namespace SOLRETOR.Business.MappingValidation
{
  public abstract class BaseGeneralMappingValidationRule
  {
    public abstract void Validate(RSTranslatorControllerState controllerState, MappingValidationResult validationResult);
  }
}
