// Replacement for the CommandTerminal asset's RegisterCommandAttribute (CommandTerminal): marks a static
// method `void M(CommandArg[] args)` as a terminal command with its name, help and argument limits.
using System;

namespace CommandTerminal
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RegisterCommandAttribute : Attribute
    {
        /// <summary>The typed name; the method's name when not set.</summary>
        public string Name { get; set; }
        public string Help { get; set; }
        public string Hint { get; set; }
        public int MinArgCount { get; set; } = 0;
        /// <summary>-1: no upper limit.</summary>
        public int MaxArgCount { get; set; } = -1;
    }
}
