/*
 * A mailbox that can be opened, closed, enumerated and searched by message id, with its count,
 * size, name and location.
 */
using System;

namespace Alvono.Mail
{
    public interface IMailbox
        : System.Collections.IEnumerable
    {
        int Count { get; }
        long Size { get; }

        string Name { get; }
        Uri Location { get; }

        void Open();
        void Close();
                                         
        bool Contains(string messageId);
    }
}
