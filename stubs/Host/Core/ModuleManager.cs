// Stand-in for the game host's API (TaleWorlds.ModuleManager): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace TaleWorlds.ModuleManager
{
    // A module the host has loaded.
    public partial class ModuleInfo
    {
        public ModuleInfo(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }

    public static partial class ModuleHelper
    {
        // Stand-in only: the modules the launcher has made active, in load order.
        public static List<ModuleInfo> ActiveModules { get; } = new List<ModuleInfo>();

        public static IEnumerable<ModuleInfo> GetActiveModules() => ActiveModules;

        // <host folder>/Modules/<id>/
        public static string GetModuleFullPath(string moduleId) =>
            Path.Combine(AppContext.BaseDirectory, "Modules", moduleId) + "/";
    }
}
