// The start: starts the module as the host does, then runs console lines from standard input.
using System;

namespace Bloodlust.Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool cheats = Array.IndexOf(args, "--cheats") >= 0;
            ModuleLauncher launcher = ModuleLauncher.StartCampaign(cheats);
            launcher.Tick(0.016f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine(launcher.RunCommand(line));
            }
            return 0;
        }
    }
}
