/*
 * Builds a text report of every console command that the loaded game and mod assemblies declare,
 * one line per CommandLineArgumentFunction attribute on a static method, and writes it to the
 * desktop. Attribute names are read through GetAttributeField, which tolerates differing member
 * layouts and falls back to "Unknown". Any failure other than a partial type load ends the command
 * with an error reply, and no file is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;

namespace BloodLust
{
	public static class CheatDumper
	{
		// Runtime flow:
		// 1) Scan loaded assemblies and all visible types.
		// 2) Detect methods carrying CommandLineArgumentFunction.
		// 3) Extract Name and GroupName via reflection.
		// 4) Write a report to Desktop/Bannerlord_Cheats.txt.
		[CommandLineArgumentFunction("export_cheats", "bloodlust")]
		public static string ExportCheatsToDesktop(List<string> strings)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("=== 骑马与砍杀2：霸主 - 所有可用作弊命令清单 ===");
			// DateTime.Now gives local time, so the stamp follows the machine's clock and culture
			// format.
			builder.AppendLine($"生成时间: {DateTime.Now}");
			builder.AppendLine("格式说明: [命令组.命令名]  --->  对应代码位置 (程序集)");
			builder.AppendLine("--------------------------------------------------\n");

			int count = 0;

			try
			{
				// TaleWorlds loads game assemblies dynamically; AppDomain enumeration is the most reliable way.
				var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();

				foreach (var assembly in allAssemblies)
				{
					// Skip framework / runtime-only assemblies to reduce noise.
					string asmName = assembly.GetName().Name;
					// Prefix matches are broad: any assembly whose name merely starts with one of
					// these words, including a mod named that way, is skipped too.
					if (asmName.StartsWith("System") || asmName.StartsWith("mscorlib") || asmName.StartsWith("Microsoft"))
						continue;

					Type[] loadedTypes;
					try
					{
						loadedTypes = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						// Partial type loads are common across large mod/game setups.
						loadedTypes = e.Types.Where(t => t != null).ToArray();
					}

					foreach (var type in loadedTypes)
					{
						// Without FlattenHierarchy these flags return only static methods declared
						// on the type itself, so each command is listed under its declaring type;
						// instance methods are never scanned.
						var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

						foreach (var method in methods)
						{
							object[] attributes = method.GetCustomAttributes(typeof(CommandLineArgumentFunction), inherit: false);
							if (attributes == null || attributes.Length == 0)
								continue;

							// count tallies attributes, not methods, so a method carrying two
							// command attributes adds two lines.
							foreach (var att in attributes)
							{
								string name = GetAttributeField(att, "Name") ?? "Unknown";
								string groupName = GetAttributeField(att, "GroupName") ?? "Unknown";

								string codeLocation = $"{type.FullName}.{method.Name} ({asmName})";
								// PadRight only aligns short entries; a bracketed command longer
								// than 45 characters pushes its arrow further right.
								string formattedCommand = $"[{groupName}.{name}]".PadRight(45);

								builder.AppendLine($"{formattedCommand} ---> {codeLocation}");
								count++;
							}
						}
					}
				}

				builder.AppendLine($"\n--------------------------------------------------");
				builder.AppendLine($"统计: 共找到 {count} 个作弊命令。");

				string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				string fullPath = Path.Combine(desktopPath, "Bannerlord_Cheats.txt");
				// WriteAllText replaces any earlier report with the same name.
				File.WriteAllText(fullPath, builder.ToString());

				return $"导出成功！\n文件已保存至桌面: {fullPath}\n共包含 {count} 条命令。";
			}
			catch (Exception ex)
			{
				return $"导出失败，发生错误: {ex.Message}";
			}
		}

		// Safely resolves attribute field variants across builds/modding environments.
		// Tries property, exact field, then lower-camel backing field naming.
		private static string GetAttributeField(object attribute, string fieldName)
		{
			try
			{
				var type = attribute.GetType();
				var prop = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				// The as cast yields null for a non-string value, which the caller then reports as
				// "Unknown".
				if (prop != null)
					return prop.GetValue(attribute) as string;

				var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
					return field.GetValue(attribute) as string;

				// For "GroupName" this looks up "_groupName"; fieldName must be non-empty, and the
				// only callers pass literal names.
				var backingField = type.GetField("_" + char.ToLower(fieldName[0]) + fieldName.Substring(1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (backingField != null)
					return backingField.GetValue(attribute) as string;

				return null;
			}
			catch
			{
				// Any reflection error also becomes null, so one unusual attribute never aborts
				// the whole export.
				return null;
			}
		}
	}
}
