// Replacement for the CommandTerminal asset's CommandShell (CommandTerminal): registers every static
// method marked [RegisterCommand] in the loaded assemblies, and runs a typed line: finds the command
// (names ignore case), checks the argument count, and calls it with the arguments (words, or "quoted
// text"). Problems are kept in IssuedErrorMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace CommandTerminal
{
    public struct CommandInfo
    {
        public Action<CommandArg[]> proc;
        public int min_arg_count;
        public int max_arg_count;
        public string help;
        public string hint;
    }

    public class CommandShell
    {
        // Commands found per assembly, so that each assembly is scanned once per process.
        private static readonly Dictionary<Assembly, List<(string name, CommandInfo info)>> s_Scanned =
            new Dictionary<Assembly, List<(string name, CommandInfo info)>>();

        private readonly Dictionary<string, CommandInfo> commands = new Dictionary<string, CommandInfo>(StringComparer.OrdinalIgnoreCase);

        public string IssuedErrorMessage { get; private set; }

        public Dictionary<string, CommandInfo> Commands => commands;

        public void RegisterCommands()
        {
            string stubsName = typeof(RegisterCommandAttribute).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                List<(string name, CommandInfo info)> found;
                lock (s_Scanned)
                {
                    if (!s_Scanned.TryGetValue(assembly, out found))
                    {
                        found = Scan(assembly, stubsName);
                        s_Scanned[assembly] = found;
                    }
                }
                foreach (var (name, info) in found) AddCommand(name, info);
            }
        }

        private static List<(string name, CommandInfo info)> Scan(Assembly assembly, string stubsName)
        {
            var found = new List<(string name, CommandInfo info)>();
            if (assembly.IsDynamic) return found;
            bool mayUse = assembly.GetName().Name == stubsName;
            if (!mayUse)
            {
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name == stubsName) { mayUse = true; break; }
                }
            }
            if (!mayUse) return found;

            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }

            foreach (Type type in types)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    var attribute = method.GetCustomAttribute<RegisterCommandAttribute>();
                    if (attribute == null) continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.ReturnType != typeof(void) || parameters.Length != 1 || parameters[0].ParameterType != typeof(CommandArg[]))
                    {
                        Terminal.Log(TerminalLogType.Error, "{0}.{1} is not a valid command method (static void (CommandArg[]))", type.Name, method.Name);
                        continue;
                    }
                    var proc = (Action<CommandArg[]>)Delegate.CreateDelegate(typeof(Action<CommandArg[]>), method);
                    string name = string.IsNullOrEmpty(attribute.Name) ? method.Name : attribute.Name;
                    found.Add((name, new CommandInfo
                    {
                        proc = proc,
                        min_arg_count = attribute.MinArgCount,
                        max_arg_count = attribute.MaxArgCount,
                        help = attribute.Help ?? "",
                        hint = attribute.Hint
                    }));
                }
            }
            return found;
        }

        public void AddCommand(string name, CommandInfo info)
        {
            if (commands.ContainsKey(name))
            {
                IssueErrorMessage("Command {0} is already defined.", name);
                return;
            }
            commands.Add(name, info);
        }

        /// <summary>Runs one typed line. Afterwards IssuedErrorMessage holds the problem, or null.</summary>
        public void RunCommand(string line)
        {
            IssuedErrorMessage = null;
            List<string> words = Split(line ?? "");
            if (words.Count == 0) return;
            string name = words[0];
            var args = new CommandArg[words.Count - 1];
            for (int i = 1; i < words.Count; i++) args[i - 1] = new CommandArg { String = words[i] };
            RunCommand(name, args);
        }

        public void RunCommand(string commandName, CommandArg[] arguments)
        {
            IssuedErrorMessage = null;
            if (!commands.TryGetValue(commandName, out CommandInfo command))
            {
                IssueErrorMessage("Command {0} could not be found", commandName);
                return;
            }
            int count = arguments.Length;
            string hint = command.hint == null ? "" : string.Format(" ({0})", command.hint);
            if (count < command.min_arg_count)
            {
                IssueErrorMessage("{0} requires at least {1} argument{2}{3}", commandName, command.min_arg_count,
                    command.min_arg_count == 1 ? "" : "s", hint);
                return;
            }
            if (command.max_arg_count > -1 && count > command.max_arg_count)
            {
                if (command.max_arg_count == 0)
                    IssueErrorMessage("{0} takes no arguments{1}", commandName, hint);
                else
                    IssueErrorMessage("{0} takes at most {1} argument{2}{3}", commandName, command.max_arg_count,
                        command.max_arg_count == 1 ? "" : "s", hint);
                return;
            }
            try
            {
                command.proc(arguments);
            }
            catch (CommandArgException e)
            {
                IssueErrorMessage(e.Message);
            }
            catch (Exception e)
            {
                IssueErrorMessage("{0} failed: {1}", commandName, e.Message);
                UnityEngine.Debug.LogException(e);
            }
        }

        public void IssueErrorMessage(string format, params object[] message)
        {
            IssuedErrorMessage = message.Length == 0 ? format : string.Format(format, message);
        }

        // Words separated by white space; "double quotes" keep a text with spaces together.
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, inWord = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (inWord) words.Add(current.ToString());
                    current.Clear();
                    inWord = false;
                }
                else
                {
                    current.Append(c);
                    inWord = true;
                }
            }
            if (inWord) words.Add(current.ToString());
            return words;
        }
    }
}
