// Stand-in for the game host's API (TaleWorlds.MountAndBlade module lifecycle): written from the mod's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    // The launcher calls these in the host's order: load, before the initial screen, game start,
    // new game created; every mission then passes through OnMissionBehaviorInitialize and each
    // frame through OnApplicationTick.
    public abstract partial class MBSubModuleBase
    {
        protected virtual void OnSubModuleLoad()
        {
        }

        protected virtual void OnSubModuleUnloaded()
        {
        }

        protected virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        protected virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }

        protected virtual void OnApplicationTick(float dt)
        {
        }

        public virtual void OnNewGameCreated(Game game, object initializerObject)
        {
        }

        public virtual void OnMissionBehaviorInitialize(Mission mission)
        {
        }
    }
}
