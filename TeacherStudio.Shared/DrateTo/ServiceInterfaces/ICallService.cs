namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Phone calls.
/// </summary>
public interface ICallService
{
    Task Call(string name, string number);
}
