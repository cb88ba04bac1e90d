/*
 * An authentication command that takes credentials and can name a following authentication
 * command.
 */
using Alvono.Net;
using Alvono.Security;

namespace Alvono.Mail.Smtp.Commands
{
    public interface IAuthenticationCommand
        : ICommand
    {
        void SetCredentials(ICredentials credentials);
        IAuthenticationCommand GetNextAuthenticationCommand();
    }
}
