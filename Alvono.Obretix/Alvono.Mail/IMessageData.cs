using System.IO;

namespace Alvono.Mail
{
    /// <summary>
    /// One message in a mailbox, identified by Id, which can be saved or deleted.
    /// </summary>
    public interface IMessageData
    {
        string Id { get; }
        long Size { get; }

        /// <summary>
        /// saves the message to a stream
        /// </summary>
        void Save(Stream storage);

        /// <summary>
        /// deletes the message from the mailbox
        /// </summary>
        void Delete();
    }
}
