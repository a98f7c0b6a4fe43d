/*
 * Implements only the Send overload that takes an address array; it builds a mailto URI with every
 * address in the BCC field and passes it to ILauncherService. The other overloads throw
 * NotSupportedException.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsEmailService : IEmailService
    {
        private readonly ILauncherService _launcherService;

        public MacOsEmailService(ILauncherService launcherService)
        {
            _launcherService = launcherService;
        }

        public Task Send(string mailAddress)
        {
            throw new NotSupportedException();
        }

        public Task Send(string subject, string content, string to, IStorageFileWrapper[] files)
        {
            throw new NotSupportedException();
        }

        public Task Send(string subject, string content, IStorageFileWrapper[] files)
        {
            throw new NotSupportedException();
        }

        public async Task Send(string[] mailAddresses)
        {
            var mailAddressStr = String.Join(";", mailAddresses.Distinct());
            await _launcherService.LaunchUriAsync(new Uri("mailto:?bcc=" + mailAddressStr));
        }

        public Task Send(string to, string subject)
        {
            throw new NotSupportedException();
        }
    }
}
