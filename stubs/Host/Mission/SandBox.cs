// Stand-in for the game host's API (SandBox.Missions.MissionLogics*): written from the mod's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    // Handles fights that break out outside battles (brawls and the like).
    public partial class MissionFightHandler : MissionLogic
    {
    }
}

namespace SandBox.Missions.MissionLogics.Towns
{
    // Controllers of civilian visits: their presence in a mission marks it as a town, keep,
    // house or village visit.
    public partial class TownCenterMissionController : MissionLogic
    {
    }

    public partial class IndoorMissionController : MissionLogic
    {
    }

    public partial class HouseMissionController : MissionLogic
    {
    }

    public partial class VillageMissionController : MissionLogic
    {
    }
}
