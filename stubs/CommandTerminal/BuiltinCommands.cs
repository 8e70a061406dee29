// Replacement for the CommandTerminal asset's built-in commands (CommandTerminal): help (lists the commands
// or describes one) and clear (empties the log).
using System.Collections.Generic;

namespace CommandTerminal
{
    public static class BuiltinCommands
    {
        [RegisterCommand(Name = "help", Help = "List the commands, or describe one", MaxArgCount = 1)]
        public static void CommandHelp(CommandArg[] args)
        {
            if (args.Length == 1)
            {
                if (!Terminal.Shell.Commands.TryGetValue(args[0].String, out CommandInfo info))
                {
                    Terminal.Shell.IssueErrorMessage("Command {0} could not be found.", args[0].String);
                    return;
                }
                Terminal.Log("{0}: {1}", args[0].String, info.help);
                return;
            }
            var names = new List<string>(Terminal.Shell.Commands.Keys);
            names.Sort(System.StringComparer.OrdinalIgnoreCase);
            foreach (string name in names) Terminal.Log("{0}: {1}", name, Terminal.Shell.Commands[name].help);
        }

        [RegisterCommand(Name = "clear", Help = "Clear the terminal log", MaxArgCount = 0)]
        public static void CommandClear(CommandArg[] args)
        {
            Terminal.Buffer.Clear();
        }
    }
}
