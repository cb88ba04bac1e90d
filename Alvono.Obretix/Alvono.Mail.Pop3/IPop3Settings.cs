/*
 * Settings for connecting to a POP3 server, combined with login credentials.
 */
using Alvono.Security;

namespace Alvono.Mail.Pop3
{
    public interface IPop3Settings
        : ICredentials
    {
        string Host { get; }
        int Port { get; }
        bool UseSsl { get; }
    }
}
