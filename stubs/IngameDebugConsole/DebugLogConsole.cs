// Stand-in for the In-game Debug Console package (namespace IngameDebugConsole): a real command table without the
// on-screen console. Commands come from DebugLogConsole.AddCommand and from [ConsoleMethod] static methods, found
// once by reflection over the loaded assemblies; DebugLogConsole.ExecuteCommand(line) parses a typed line, finds
// the command by name (case-insensitive, then by argument count) and runs it with its arguments converted to the
// parameter types. Unknown commands and bad arguments log a warning line; "help" lists the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace IngameDebugConsole
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConsoleMethodAttribute : Attribute
    {
        public string Command { get; }
        public string Description { get; }

        /// <summary>
        /// In this stub, parameterNames is ignored, so help lines show only type names. The
        /// package's attribute keeps these names as ParameterNames.
        /// </summary>
        public ConsoleMethodAttribute(string command, string description, params string[] parameterNames)
        {
            Command = command;
            Description = description;
        }
    }

    public static class DebugLogConsole
    {
        private sealed class ConsoleCommand
        {
            public string Name;
            public string Description;
            public MethodInfo Method;
            public object Target;
            public Type[] ParameterTypes;
        }

        private static List<ConsoleCommand> commands;

        private static List<ConsoleCommand> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new List<ConsoleCommand>();
                    AddAttributeCommands();
                }
                return commands;
            }
        }

        /// <summary>Forgets every command; the [ConsoleMethod] ones are found again on next use.</summary>
        internal static void Reset()
        {
            commands = null;
        }

        public static void AddCommand(string command, string description, Action method)
        {
            Add(command, description, method);
        }

        public static void AddCommand<T1>(string command, string description, Action<T1> method)
        {
            Add(command, description, method);
        }

        public static void AddCommand<T1, T2>(string command, string description, Action<T1, T2> method)
        {
            Add(command, description, method);
        }

        /// <summary>Runs one typed command line, e.g. <c>addDust Blue 5</c> or <c>spawn "golden chest"</c>.</summary>
        public static void ExecuteCommand(string command)
        {
            var words = Split(command ?? "");
            if (words.Count == 0)
            {
                return;
            }
            var name = words[0];
            var args = words.Skip(1).ToList();
            if (name.Equals("help", StringComparison.OrdinalIgnoreCase) && !Commands.Any(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var c in Commands.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
                {
                    Debug.Log(c.Name + ParameterList(c) + ": " + c.Description);
                }
                return;
            }
            var named = Commands.Where(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (named.Count == 0)
            {
                Debug.LogWarning("Can't find command: " + name);
                return;
            }
            var match = named.FirstOrDefault(c => c.ParameterTypes.Length == args.Count);
            if (match == null)
            {
                Debug.LogWarning("Wrong number of arguments for " + name + ": expected " +
                                 string.Join(" or ", named.Select(c => name + ParameterList(c))));
                return;
            }
            var values = new object[args.Count];
            for (var i = 0; i < args.Count; i++)
            {
                if (!TryParse(args[i], match.ParameterTypes[i], out values[i]))
                {
                    Debug.LogWarning("Can't read '" + args[i] + "' as " + match.ParameterTypes[i].Name + " for " + name + ParameterList(match));
                    return;
                }
            }
            try
            {
                match.Method.Invoke(match.Target, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static void Add(string name, string description, Delegate method)
        {
            Register(name, description, method.Method, method.Target);
        }

        private static void Register(string name, string description, MethodInfo method, object target)
        {
            var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
            // Adding a command again (e.g. when its scene is loaded again) replaces the one with as many parameters.
            Commands.RemoveAll(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && c.ParameterTypes.Length == types.Length);
            Commands.Add(new ConsoleCommand
            {
                Name = name,
                Description = description,
                Method = method,
                Target = target,
                ParameterTypes = types
            });
        }

        private static void AddAttributeCommands()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only assemblies that can hold [ConsoleMethod]: this one's and those that reference it (reading the
                // attributes of others, e.g. a test host's, may fail to load types they name).
                var own = typeof(ConsoleMethodAttribute).Assembly;
                if (assembly.IsDynamic || (assembly != own && !assembly.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name)))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        foreach (var attribute in method.GetCustomAttributes<ConsoleMethodAttribute>(false))
                        {
                            Register(attribute.Command, attribute.Description, method, null);
                        }
                    }
                }
            }
        }

        private static string ParameterList(ConsoleCommand command)
        {
            return string.Concat(command.ParameterTypes.Select(t => " [" + t.Name + "]"));
        }

        /// <summary>
        /// This stub reads only string, enum, int, long, float, double and bool arguments. Any
        /// other parameter type makes the command fail with a warning, whereas the package also
        /// parses Unity types such as Vector3 and Color.
        /// </summary>
        private static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            var culture = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                value = text;
                return true;
            }
            if (type.IsEnum)
            {
                if (Enum.TryParse(type, text, true, out var parsed) && Enum.IsDefined(type, parsed))
                {
                    value = parsed;
                    return true;
                }
                return false;
            }
            if (type == typeof(int) && int.TryParse(text, NumberStyles.Integer, culture, out var i))
            {
                value = i;
                return true;
            }
            if (type == typeof(long) && long.TryParse(text, NumberStyles.Integer, culture, out var l))
            {
                value = l;
                return true;
            }
            if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, culture, out var f))
            {
                value = f;
                return true;
            }
            if (type == typeof(double) && double.TryParse(text, NumberStyles.Float, culture, out var d))
            {
                value = d;
                return true;
            }
            if (type == typeof(bool))
            {
                if (bool.TryParse(text, out var b))
                {
                    value = b;
                    return true;
                }
                if (text == "1" || text == "0")
                {
                    value = text == "1";
                    return true;
                }
            }
            return false;
        }

        /// <summary>Splits a command line into words; double or single quotes keep spaces inside one word.</summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var inWord = false;
            char quote = '\0';
            foreach (var ch in line)
            {
                if (quote != '\0')
                {
                    if (ch == quote)
                    {
                        quote = '\0';
                    }
                    else
                    {
                        word.Append(ch);
                    }
                }
                else if (ch == '"' || ch == '\'')
                {
                    quote = ch;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(ch))
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(ch);
                    inWord = true;
                }
            }
            if (inWord)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
