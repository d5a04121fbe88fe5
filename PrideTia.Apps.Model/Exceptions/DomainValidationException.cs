/*
 * Collects one or more validation messages; Message is always the fixed text
 * DomainValidationException, so readers must use ValidationErrors.
 */
namespace PrideTia.Apps.Model.Exceptions;

public class DomainValidationException : Exception
{
  public IReadOnlyList<string> ValidationErrors => _validationErrors;

  public DomainValidationException(string errorMessage)
    : base("DomainValidationException")
  {
    _validationErrors.Add(errorMessage);
  }

  public DomainValidationException(List<string> errorMessages)
    : base("DomainValidationException")
  {
    // An empty list gives an exception with no errors.
    _validationErrors.AddRange(errorMessages);
  }

  /// <summary>
  /// Field initializers run before either constructor body, so both constructors can add to this
  /// list.
  /// </summary>
  private List<string> _validationErrors = new List<string>();
}
