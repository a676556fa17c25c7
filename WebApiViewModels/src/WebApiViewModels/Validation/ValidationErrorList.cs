using System.Collections.Generic;

namespace WebApiViewModels.Validation
{
    /// <summary>
    /// The validation errors of one request body; empty when it is valid.
    /// </summary>
    public class ValidationErrorList : List<ValidationError>
    {
    }
}
