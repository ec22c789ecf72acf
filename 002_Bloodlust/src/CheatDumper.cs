/*
 * Provides a bloodlust console command that lists every console command in the loaded assemblies.
 * Assemblies whose names start with System, mscorlib or Microsoft are skipped.
 * ExportCheatsToDesktop walks each remaining assembly's static methods, builds the report in a
 * StringBuilder, and uses GetAttributeField to read each tag's command and group names by
 * reflection. The file is written only after the scan finishes. The returned string is what the
 * console shows: either the path and count, or the error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.Localization;

namespace BloodLust
{
    public static class CheatDumper
    {
        /// <summary>
        /// Registered as group bloodlust, command export_cheats, so this method shows up in its own
        /// report; the argument list is never read.
        /// </summary>
        [CommandLineArgumentFunction("export_cheats", "bloodlust")]
        public static string ExportCheatsToDesktop(List<string> strings)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(new TextObject("{=bl_cheats_title}=== Mount & Blade II: Bannerlord - Available Cheat Commands ===").ToString());
            sb.AppendLine(new TextObject("{=bl_cheats_time}Generated: {TIME}")
                .SetTextVariable("TIME", DateTime.Now.ToString()).ToString());
            sb.AppendLine(new TextObject("{=bl_cheats_format}Format: [Group.Command]  --->  Code Location (Assembly)").ToString());
            sb.AppendLine("--------------------------------------------------\n");

            int count = 0;

            try
            {
                // Only assemblies already loaded into the domain are scanned, so commands in
                // assemblies loaded later are not listed.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                foreach (var assembly in assemblies)
                {
                    string asmName = assembly.GetName().Name;
                    if (asmName.StartsWith("System") || asmName.StartsWith("mscorlib") || asmName.StartsWith("Microsoft"))
                        continue;

                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // A partly loadable assembly still contributes: the exception's Types
                        // array holds null for each type that failed to load, and only the loaded
                        // ones are kept. Other exceptions from GetTypes reach the outer catch and
                        // stop the whole export.
                        types = e.Types.Where(t => t != null).ToArray();
                    }

                    foreach (var type in types)
                    {
                        var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

                        foreach (var method in methods)
                        {
                            // Inherited attributes are ignored. A method with several tags gives
                            // one line per tag, so count counts lines, not methods.
                            var attributes = method.GetCustomAttributes(typeof(CommandLineArgumentFunction), false);
                            
                            if (attributes != null && attributes.Length > 0)
                            {
                                foreach (var attrObj in attributes)
                                {
                                    string cmdName = GetAttributeField(attrObj, "Name") ?? "Unknown";
                                    string groupName = GetAttributeField(attrObj, "GroupName") ?? "Unknown";

                                    string fullCommand = $"[{groupName}.{cmdName}]";
                                    string codeLocation = $"{type.FullName}.{method.Name}";

                                    // PadRight(45) aligns the arrow column; longer command labels
                                    // are not cut, they push the arrow further right.
                                    sb.AppendLine($"{fullCommand.PadRight(45)} ---> {codeLocation} ({asmName})");
                                    count++;
                                }
                            }
                        }
                    }
                }

                sb.AppendLine("\n--------------------------------------------------");
                sb.AppendLine(new TextObject("{=bl_cheats_count}Found {COUNT} cheat commands.")
                    .SetTextVariable("COUNT", count).ToString());

                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string filePath = Path.Combine(desktopPath, "Bannerlord_Cheats.txt");
                
                File.WriteAllText(filePath, sb.ToString());

                return new TextObject("{=bl_cheats_export_success}Export successful!\nSaved to desktop: {PATH}\nCommands: {COUNT}")
                    .SetTextVariable("PATH", filePath)
                    .SetTextVariable("COUNT", count).ToString();
            }
            catch (Exception ex)
            {
                // Any exception not handled per assembly, such as a failed file write, discards
                // the whole report and returns only the message.
                return new TextObject("{=bl_cheats_export_failed}Export failed: {ERROR}").SetTextVariable("ERROR", ex.Message).ToString();
            }
        }

        /// <summary>
        /// Tries a property, then a field, then an underscore camel-case field (Name becomes _name,
        /// GroupName becomes _groupName), and returns the first match's value as a string. A match
        /// whose value is not a string gives null without trying the later lookups. Any exception,
        /// including an empty fieldName failing at fieldName[0], also gives null.
        /// </summary>
        private static string GetAttributeField(object attribute, string fieldName)
        {
            try
            {
                Type attrType = attribute.GetType();
                
                PropertyInfo prop = attrType.GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (prop != null) return prop.GetValue(attribute) as string;

                FieldInfo field = attrType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null) return field.GetValue(attribute) as string;
                
                FieldInfo backingField = attrType.GetField("_" + char.ToLower(fieldName[0]) + fieldName.Substring(1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (backingField != null) return backingField.GetValue(attribute) as string;
                
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
