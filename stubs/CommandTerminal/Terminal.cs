// Replacement for the CommandTerminal asset's Terminal (CommandTerminal): the in-app command terminal. It
// keeps the log (Buffer) and the command shell (Shell, which registers every [RegisterCommand] method),
// and knows whether its window is open (IsClosed; Toggle, or ToggleKey when one is set).
// No window is drawn here: stand-in only, SubmitLine(line) is the user typing a line and pressing Enter,
// and each new log line is also written to Echo (the console by default; null = silent). While a terminal
// is in the scene, the program's Debug.Log messages are added to the log too.
using System;
using System.IO;
using UnityEngine;

namespace CommandTerminal
{
    public class Terminal : MonoBehaviour
    {
        private const int DefaultBufferSize = 512;
        private static CommandLog s_Buffer;
        private static CommandShell s_Shell;

        /// <summary>Stand-in only: where new log lines are printed (input lines are not); null = nowhere.</summary>
        public static TextWriter Echo = Console.Out;

        static Terminal()
        {
            // A new scene: the log and the shell start afresh.
            Engine.Resetting += () =>
            {
                s_Buffer = null;
                s_Shell = null;
            };
        }

        public int BufferSize = DefaultBufferSize;
        /// <summary>Key that opens and closes the terminal; KeyCode.None (the default): no key.</summary>
        public KeyCode ToggleKey = KeyCode.None;

        private bool isOpen;

        public static CommandLog Buffer
        {
            get { EnsureStarted(); return s_Buffer; }
        }

        public static CommandShell Shell
        {
            get { EnsureStarted(); return s_Shell; }
        }

        public bool IsClosed => !isOpen;

        private static void EnsureStarted()
        {
            if (s_Shell != null) return;
            Initialize(DefaultBufferSize);
        }

        private static void Initialize(int bufferSize)
        {
            s_Buffer = new CommandLog(bufferSize);
            s_Shell = new CommandShell();
            s_Shell.RegisterCommands();
            if (s_Shell.IssuedErrorMessage != null) Log(TerminalLogType.Error, "Error: {0}", s_Shell.IssuedErrorMessage);
        }

        private void Awake()
        {
            // A new scene's terminal starts with an empty log and a freshly registered shell.
            Initialize(BufferSize);
            Application.logMessageReceived += HandleUnityLog;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= HandleUnityLog;
        }

        // The program's Debug.Log messages also appear in the terminal (they are printed by Debug itself).
        private static void HandleUnityLog(string message, string stackTrace, LogType type)
        {
            TerminalLogType kind;
            switch (type)
            {
                case LogType.Error: kind = TerminalLogType.Error; break;
                case LogType.Assert: kind = TerminalLogType.Assert; break;
                case LogType.Warning: kind = TerminalLogType.Warning; break;
                case LogType.Exception: kind = TerminalLogType.Exception; break;
                default: kind = TerminalLogType.Message; break;
            }
            Buffer.HandleLog(message, stackTrace, kind);
        }

        private void Update()
        {
            if (ToggleKey != KeyCode.None && Input.GetKeyDown(ToggleKey)) Toggle();
        }

        public void Toggle()
        {
            isOpen = !isOpen;
        }

        /// <summary>Adds a line to the log; format and message as string.Format.</summary>
        public static void Log(string format, params object[] message)
        {
            Log(TerminalLogType.ShellMessage, format, message);
        }

        public static void Log(TerminalLogType type, string format, params object[] message)
        {
            string text = string.Format(format, message);
            Buffer.HandleLog(text, type);
            if (type != TerminalLogType.Input) Echo?.WriteLine(text);
        }

        /// <summary>Stand-in only: the user types line and presses Enter. The line and any error are logged.</summary>
        public static void SubmitLine(string line)
        {
            if (string.IsNullOrWhiteSpace(line)) return;
            Buffer.HandleLog(line, TerminalLogType.Input);
            Shell.RunCommand(line);
            if (Shell.IssuedErrorMessage != null) Log(TerminalLogType.Error, "Error: {0}", Shell.IssuedErrorMessage);
        }
    }
}
