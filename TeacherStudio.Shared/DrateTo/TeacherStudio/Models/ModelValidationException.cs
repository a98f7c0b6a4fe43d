namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A row failed Model.IsValid; the message holds the reason.
/// </summary>
public class ModelValidationException : Exception
{
    public ModelValidationException(string message) : base(message)
    {
    }
}
