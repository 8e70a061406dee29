// Replacement for the CommandTerminal asset's log (CommandTerminal): the terminal's lines, each with its
// kind, oldest first, up to a maximum count.
using System.Collections.Generic;

namespace CommandTerminal
{
    public enum TerminalLogType
    {
        Error,
        Assert,
        Warning,
        Message,
        Exception,
        Input,
        ShellMessage
    }

    public struct LogItem
    {
        public TerminalLogType type;
        public string message;
        public string stack_trace;

        public override string ToString() => message;
    }

    public class CommandLog
    {
        private readonly List<LogItem> logs = new List<LogItem>();
        private readonly int maxItems;

        public CommandLog(int maxItems)
        {
            this.maxItems = maxItems;
        }

        public List<LogItem> Logs
        {
            get { lock (logs) return new List<LogItem>(logs); }
        }

        public void HandleLog(string message, TerminalLogType type)
        {
            HandleLog(message, "", type);
        }

        public void HandleLog(string message, string stackTrace, TerminalLogType type)
        {
            lock (logs)
            {
                logs.Add(new LogItem { message = message, stack_trace = stackTrace, type = type });
                if (logs.Count > maxItems) logs.RemoveAt(0);
            }
        }

        public void Clear()
        {
            lock (logs) logs.Clear();
        }
    }
}
