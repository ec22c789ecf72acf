/*
 * Starts a campaign and checks that the starter received the module's three named campaign
 * behaviours and exactly 24 models from its assembly. It also checks that every class in that
 * assembly marked HarmonyPatch is applied.
 */
using System.Linq;
using BloodLust.behaviors;
using Bloodlust.Launcher;
using HarmonyLib;
using TaleWorlds.Core;
using Xunit;

namespace Bloodlust.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_RegistersBehavioursModelsAndEveryPatch()
        {
            ModuleLauncher launcher = ModuleLauncher.StartCampaign();

            var behaviours = launcher.Starter.CampaignBehaviors.Select(b => b.GetType()).ToList();
            Assert.Contains(typeof(CommonBehavior), behaviours);
            Assert.Contains(typeof(StartingPointsBehavior), behaviours);
            Assert.Contains(typeof(PrisonerLaborBehavior), behaviours);

            var modAssembly = launcher.SubModule.GetType().Assembly;
            // Models are matched by assembly, so only the module's own model types count toward
            // 24.
            Assert.Equal(24, launcher.Starter.Models.Count(m => m.GetType().Assembly == modAssembly));

            var patchClasses = AccessTools.GetTypesFromAssembly(modAssembly)
                .Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Length > 0)
                .ToList();
            // Collects the declaring class of every prefix, postfix, transpiler and finalizer
            // applied to any patched method. A patch class passes if any one of its methods
            // appears in this set.
            var applied = Harmony.GetAllPatchedMethods()
                .Select(Harmony.GetPatchInfo)
                .SelectMany(info => info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers))
                .Select(p => p.PatchMethod.DeclaringType)
                .ToHashSet();
            Assert.NotEmpty(patchClasses);
            Assert.All(patchClasses, t => Assert.Contains(t, applied));
        }
    }
}
