// Stand-in for the game host's API (TaleWorlds.MountAndBlade.View*, mission views and screens): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.MountAndBlade.View
{
    public static partial class ViewCreatorManager
    {
        public static T CreateMissionView<T>(bool isNetwork, Mission mission, params object[] parameters) where T : MissionView, new()
        {
            T view = new T();
            view.Mission = mission;
            return view;
        }
    }
}

namespace TaleWorlds.MountAndBlade.View.MissionViews
{
    public abstract partial class MissionView : MissionBehavior
    {
        public MissionScreen MissionScreen { get; set; }

        public int ViewOrderPriority { get; set; }

        public virtual void OnMissionScreenInitialize()
        {
        }

        public virtual void OnMissionScreenFinalize()
        {
        }
    }
}

namespace TaleWorlds.MountAndBlade.View.Screens
{
    // The screen a mission is shown on. Its views are the mission's MissionView behaviours;
    // opening the screen initialises them and closing it finalises them.
    public partial class MissionScreen : ScreenBase
    {
        public MissionScreen(Mission mission)
        {
            Mission = mission;
        }

        public Mission Mission { get; }

        public IEnumerable<MissionView> MissionViews => Mission?.MissionBehaviors.OfType<MissionView>() ?? Enumerable.Empty<MissionView>();

        public void OpenMissionViews()
        {
            foreach (MissionView view in MissionViews.ToList())
            {
                view.MissionScreen = this;
                view.OnMissionScreenInitialize();
            }
        }
    }
}
