// Stand-in for the game host's API (TaleWorlds.Library.CommandLineFunctionality, the developer console): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TaleWorlds.Library.CommandLineFunctionality
{
    // Marks a static method `string Name(List<string> args)` as the console command "GroupName.Name".
    [AttributeUsage(AttributeTargets.Method)]
    public partial class CommandLineArgumentFunction : Attribute
    {
        public CommandLineArgumentFunction(string name, string groupName)
        {
            Name = name;
            GroupName = groupName;
        }

        public string Name { get; }

        public string GroupName { get; }
    }

    // The console: finds the marked methods in the loaded assemblies and runs one by its full name.
    public static partial class CommandLineFunctionality
    {
        public static Dictionary<string, MethodInfo> CollectCommandLineFunctions()
        {
            var functions = new Dictionary<string, MethodInfo>(StringComparer.Ordinal);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    {
                        object[] attributes;
                        try
                        {
                            attributes = method.GetCustomAttributes(typeof(CommandLineArgumentFunction), false);
                        }
                        catch (Exception)
                        {
                            // Another attribute of the method names an assembly that is not there.
                            continue;
                        }

                        foreach (CommandLineArgumentFunction attribute in attributes)
                        {
                            functions[attribute.GroupName + "." + attribute.Name] = method;
                        }
                    }
                }
            }
            return functions;
        }

        // Runs a console line such as "group.name arg1 arg2" and returns the command's answer.
        public static string CallFunction(string line)
        {
            string[] parts = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return string.Empty;
            }

            return CallFunction(parts[0], parts.Skip(1).ToList());
        }

        public static string CallFunction(string command, List<string> arguments)
        {
            if (!CollectCommandLineFunctions().TryGetValue(command, out MethodInfo method))
            {
                return "Could not find the command " + command;
            }

            try
            {
                return method.Invoke(null, new object[] { arguments ?? new List<string>() }) as string;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                return "Command " + command + " failed: " + e.InnerException.Message;
            }
        }
    }
}
