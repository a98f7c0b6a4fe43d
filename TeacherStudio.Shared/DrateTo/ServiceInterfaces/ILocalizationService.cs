namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The platforms register it; no shared code calls a member of it.
/// </summary>
public interface ILocalizationService
{
}
