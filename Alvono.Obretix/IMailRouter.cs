/*
 * Maps mail addresses to accounts and picks an account for undeliverable mail. It saves itself to
 * a registry key and lists its addresses, domains, servers and accounts.
 */
namespace Alvono.Obretix
{
    public interface IMailRouter
    {
        string Id { get; }

        MailAccount RouteAddress(Mail.Address Address);

        MailAccount RouteUndeliverable();

        void Save(Microsoft.Win32.RegistryKey registrySmtp);

        string[] DeliveryAddresses { get; }

        string[] DomainNames { get; }

        string[] OutgoingServers { get; }

        string[] AccountIds { get; }
    }
}
