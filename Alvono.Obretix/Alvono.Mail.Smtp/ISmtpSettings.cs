/*
 * Settings for connecting to an SMTP server, combined with login credentials.
 */
using Alvono.Security;

namespace Alvono.Mail.Smtp
{
    public interface ISmtpSettings
        : ICredentials
    {
        string Host { get; }
        int Port { get; }
        bool UseSsl { get; }
    }
}
