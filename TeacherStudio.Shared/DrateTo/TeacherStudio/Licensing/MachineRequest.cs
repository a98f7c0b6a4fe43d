namespace DrateTo.TeacherStudio.Licensing;

public class MachineRequest : LicenseRequest
{
    public string ?MachineId { get; set; }

    /// <summary>
    /// Adds MachineId to the required fields; OperatingSystem stays optional.
    /// </summary>
    public override bool IsValid()
    {
        var result = !String.IsNullOrEmpty(Email) && !String.IsNullOrEmpty(LicenseKey) && !String.IsNullOrEmpty(MachineId);
        return result;
    }
}
