namespace DrateTo.ServiceInterfaces;

public interface IPlatformService
{
    bool IsUWP { get; }
    bool IsAndroid { get; }
    bool IsiOs { get; }
    bool IsMacOs { get; }
    bool IsApple { get; }
    bool IsXF { get; }
    bool IsDesktop { get; }
    bool IsMobile { get; }
    string PlatformName { get; }
}
