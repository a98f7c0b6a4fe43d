using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.Communication;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Droid.Services
{
    public class DroidEmailService : IEmailService
    {
		/// <summary>
		/// Opens a draft with empty subject and body, addressed to this one recipient.
		/// </summary>
		public async Task Send(string mailAddress)
		{
			await Send(new[] { mailAddress });
		}

		public async Task Send(string subject, string content, IStorageFileWrapper[] files)
		{
			await Send(subject, content, "", files);
		}

		/// <summary>
		/// The single "to" address becomes the only recipient, even when it is empty. Each file is
		/// attached by its Path, and files must not be null.
		/// </summary>
		public async Task Send(string subject, string content, string to, IStorageFileWrapper[] files)
		{
			// Where composing is not supported, the method returns without doing anything and
			// without an error.
			if (Email.Default.IsComposeSupported)
            {
                var studlistMail = to;

                var recipients = new[] { studlistMail };
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = content,
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string>(recipients),
                };

                foreach (var file in files)
                {
                    message.Attachments.Add(new EmailAttachment(file.Path));
                }

                await Email.Default.ComposeAsync(message);
			}
		}

		/// <summary>
		/// This overload has no attachments, and the subject and body are left empty.
		/// </summary>
		public async Task Send(string[] mailAddresses)
		{
			if (Email.Default.IsComposeSupported)
			{
				string subject = string.Empty;
				string content = string.Empty;

                var recipients = mailAddresses;
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = content,
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string>(recipients),
                };

                await Email.Default.ComposeAsync(message);
			}
		}

		public Task Send(string to, string subject)
		{
			throw new System.NotImplementedException();
		}
	}
}
