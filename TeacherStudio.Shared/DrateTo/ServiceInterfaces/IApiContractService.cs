using System.Text;

namespace DrateTo.ServiceInterfaces;

public interface IApiContractService
{
    /// <summary>
    /// The encoding the platform reads the app's text files with.
    /// </summary>
    Encoding GetSupportedEncoding();
}
