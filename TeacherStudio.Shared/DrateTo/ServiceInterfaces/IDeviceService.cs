namespace DrateTo.ServiceInterfaces;

public interface IDeviceService
{
    /// <summary>
    /// An id of this machine that stays the same across starts; licences are bound to it.
    /// </summary>
    string GetMachineId();
}
