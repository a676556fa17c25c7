namespace WebApiViewModels.Validation
{
    /// <summary>
    /// One field's validation error: the field's key and what is wrong with it.
    /// </summary>
    public class ValidationError
    {
        public ValidationError(string field, string message)
        {
            Field = field;
            Message = message;
        }

        public string Field { get; }
        public string Message { get; }
    }
}
