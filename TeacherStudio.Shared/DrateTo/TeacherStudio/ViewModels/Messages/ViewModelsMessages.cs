namespace DrateTo.TeacherStudio.ViewModels.Messages;

public record CloseFlyoutMessage(string FlyoutName);

/// <summary>
/// Whether the purchase was acknowledged and the licence is active.
/// </summary>
public record LicenseCheckMessage(bool IsLicensed);
