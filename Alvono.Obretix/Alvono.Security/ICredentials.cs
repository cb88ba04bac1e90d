/*
 * Login, password and domain used to authenticate against a server.
 */
namespace Alvono.Security
{
    public interface ICredentials
    {
        string Login { get; }
        string Password { get; }
        string Domain { get; }
    }
}
