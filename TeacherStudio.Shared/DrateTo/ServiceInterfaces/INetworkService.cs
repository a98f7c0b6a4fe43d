namespace DrateTo.ServiceInterfaces;

public interface INetworkService
{
    bool IsNetworkAvailable();
}
