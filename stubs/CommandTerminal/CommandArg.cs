// Replacement for the CommandTerminal asset's CommandArg (CommandTerminal): one typed argument, read as
// text or parsed as int, float or bool. A value that does not parse stops the command with an error.
using System;
using System.Globalization;

namespace CommandTerminal
{
    public class CommandArgException : Exception
    {
        public CommandArgException(string message) : base(message) { }
    }

    public struct CommandArg
    {
        public string String { get; set; }

        public int Int
        {
            get
            {
                if (int.TryParse(String, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) return value;
                throw TypeError("int");
            }
        }

        public float Float
        {
            get
            {
                if (float.TryParse(String, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return value;
                throw TypeError("float");
            }
        }

        /// <summary>true/false (any case), or 1/0.</summary>
        public bool Bool
        {
            get
            {
                if (bool.TryParse(String, out bool value)) return value;
                if (String == "1") return true;
                if (String == "0") return false;
                throw TypeError("bool");
            }
        }

        private CommandArgException TypeError(string expected)
        {
            return new CommandArgException(string.Format("Incorrect type for {0}, expected <{1}>", String, expected));
        }

        public override string ToString() => String;
    }
}
