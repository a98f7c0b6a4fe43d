namespace DrateTo.TeacherStudio.Licensing;

using System.Net;

public class TeacherStudioLicenseActivationResponse
{
    public bool IsSuccessful { get; set; }

    /// <summary>
    /// RequestTimeout also marks a missing network, detected before any request.
    /// </summary>
    public HttpStatusCode ErrorCode { get; set; }

    public string ?ErrorMessage { get; set; }
}
