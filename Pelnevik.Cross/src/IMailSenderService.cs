using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IMailSenderService : IService
    {
        /// <summary>
        /// Hands the message to the mail program; empty addresses are left for the user to fill.
        /// The attachments are keyed by file name.
        /// </summary>
        Task SendMail(string to, string cc, string bcc, string subject, string body, Dictionary<string, byte[]> attachments);
    }
}
