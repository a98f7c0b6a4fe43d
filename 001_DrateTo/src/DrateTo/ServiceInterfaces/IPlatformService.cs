namespace DrateTo.ServiceInterfaces;

public interface IPlatformService
{
    bool IsUWP { get; }
    string PlatformName { get; }
}
