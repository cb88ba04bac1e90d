/*
 * A connection command: its text, trace text, response lines, waiting flag and callbacks for send,
 * receive and completion.
 */
namespace Alvono.Net
{
    public interface ICommand
    {
        string Text { get; }
        string TraceText { get; }
        string[] Response { get; }

        bool IsWaiting { get; }

        void OnExecuted();
        void OnReceived(string line);
        void OnSend();
    }
}
