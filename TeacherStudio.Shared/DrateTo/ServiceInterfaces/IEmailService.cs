namespace DrateTo.ServiceInterfaces;

public interface IEmailService
{
    /// <summary>
    /// A new mail with the files attached, the recipient left to the user.
    /// </summary>
    Task Send(string subject, string content, IStorageFileWrapper[] files);

    /// <summary>
    /// A new mail to all the addresses.
    /// </summary>
    Task Send(string[] mailAddresses);

    Task Send(string to, string subject);
}
