using DrateTo.ServiceInterfaces;

namespace DrateTo.CrossPlatform.Services;

/// <summary>
/// Opens a new mail in the default mail app through a mailto link. Files can't be attached that
/// way: the mail names them, and the user attaches them.
/// </summary>
public class LauncherEmailService : IEmailService
{
    private readonly ILauncherService _launcherService;

    public LauncherEmailService(ILauncherService launcherService)
    {
        _launcherService = launcherService;
    }

    public Task Send(string subject, string content, IStorageFileWrapper[] files)
    {
        var body = content + string.Concat(files.Select(f => "\n" + f.Path));
        return Open("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
    }

    public Task Send(string[] mailAddresses)
    {
        return Open("mailto:?bcc=" + string.Join(",", mailAddresses.Distinct()));
    }

    public Task Send(string to, string subject)
    {
        return Open("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject));
    }

    private Task<bool> Open(string mailto) => _launcherService.LaunchUriAsync(new Uri(mailto));
}
