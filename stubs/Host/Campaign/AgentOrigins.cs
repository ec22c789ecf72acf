// Stand-in for the game host's API (TaleWorlds.CampaignSystem.AgentOrigins): written from the mod's callers.
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem.AgentOrigins
{
    // Where a battle agent came from when it belongs to no party. When it is killed, a hero
    // behind it dies.
    public partial class SimpleAgentOrigin : IAgentOriginBase
    {
        public SimpleAgentOrigin(BasicCharacterObject character, int rank = -1, Banner banner = null, UniqueTroopDescriptor uniqueNo = default)
        {
            Troop = character;
        }

        public BasicCharacterObject Troop { get; private set; }

        public bool IsKilled { get; private set; }

        public object BattleCombatant => null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetKilled()
        {
            IsKilled = true;
            (Troop as CharacterObject)?.HeroObject?.ChangeState(Hero.CharacterStates.Dead);
        }
    }

    // Where a battle agent came from when it was taken from a party's roster. When it is
    // killed, the troop leaves the party (a hero dies).
    public partial class PartyAgentOrigin : IAgentOriginBase
    {
        public PartyAgentOrigin(PartyBase partyBase, CharacterObject character, int rank = -1, UniqueTroopDescriptor uniqueNo = default,
            bool alwaysWounded = false, bool noWounded = false)
        {
            Party = partyBase;
            Troop = character;
        }

        public PartyBase Party { get; private set; }

        public CharacterObject Troop { get; private set; }

        public bool IsKilled { get; private set; }

        public object BattleCombatant => Party;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetKilled()
        {
            IsKilled = true;
            AgentOriginKill.Apply(Party, Troop);
        }
    }

    // Where a battle agent came from when a party's group supplied it. When it is killed, the
    // troop leaves the party (a hero dies).
    public partial class PartyGroupAgentOrigin : IAgentOriginBase
    {
        public PartyGroupAgentOrigin(PartyBase party, CharacterObject troop, int rank = -1, UniqueTroopDescriptor descriptor = default)
        {
            Party = party;
            Troop = troop;
        }

        public PartyBase Party { get; private set; }

        public CharacterObject Troop { get; private set; }

        public bool IsKilled { get; private set; }

        public object BattleCombatant => Party;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetKilled()
        {
            IsKilled = true;
            AgentOriginKill.Apply(Party, Troop);
        }
    }

    internal static class AgentOriginKill
    {
        internal static void Apply(PartyBase party, CharacterObject troop)
        {
            if (troop == null)
            {
                return;
            }
            if (troop.HeroObject != null)
            {
                troop.HeroObject.ChangeState(Hero.CharacterStates.Dead);
            }
            party?.MemberRoster.AddToCounts(troop, -1);
        }
    }
}
