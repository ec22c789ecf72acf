// Stand-in for the game host's API (TaleWorlds.MountAndBlade agents): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace TaleWorlds.MountAndBlade
{
    public enum AgentControllerType
    {
        None,
        AI,
        Player
    }

    public enum AgentState
    {
        None,
        Active,
        Routed,
        Unconscious,
        Killed,
        Deleted
    }

    public partial class Agent
    {
        public enum WatchState
        {
            Patrolling,
            Cautious,
            Alarmed
        }

        public enum WeaponWieldActionType
        {
            WithAnimation,
            Instant,
            InstantAfterPickUp,
            WithAnimationUninterruptible
        }

        public enum UsageDirection
        {
            None = -1,
            AttackUp,
            AttackDown,
            AttackLeft,
            AttackRight,
            AttackAny,
            DefendUp,
            DefendDown,
            DefendLeft,
            DefendRight,
            DefendAny
        }

        [Flags]
        public enum AIScriptedFrameFlags
        {
            None = 0,
            GoToPosition = 1,
            NoAttack = 2,
            ConsiderRotation = 4,
            NeverSlowDown = 8,
            DoNotRun = 16,
            GoWithoutMount = 32,
            RangerCanMoveForClearTarget = 64,
            InConversation = 128,
            Crouch = 256
        }

        [Flags]
        public enum AIStateFlag
        {
            None = 0,
            Cautious = 1,
            Alarmed = 2,
            Paused = 4,
            UseObjectMoving = 8,
            UseObjectUsing = 16,
            UseObjectWaiting = 32,
            Guard = 64,
            ColumnwiseFollow = 128
        }

        [Flags]
        public enum EventControlFlag : uint
        {
            None = 0,
            Dismount = 1,
            Mount = 2,
            Rear = 4,
            Jump = 8,
            Wield0 = 16,
            Wield1 = 32,
            Wield2 = 64,
            Wield3 = 128,
            Sheath0 = 256,
            Sheath1 = 512,
            ToggleAlternativeWeapon = 1024,
            Walk = 2048,
            Run = 4096,
            Crouch = 8192,
            Stand = 16384
        }

        private readonly List<AgentComponent> _components = new List<AgentComponent>();
        private AgentControllerType _controller;
        private Formation _formation;
        private float _maximumSpeedLimit = -1f;

        public Agent(int index, BasicCharacterObject character, Mission mission = null)
        {
            Index = index;
            Mission = mission;
            _character = character;
            Name = character?.Name?.ToString() ?? string.Empty;
            State = AgentState.Active;
            HealthLimit = 100f;
            Health = 100f;
            Age = 30f;
            Equipment = new MissionEquipment();
            IsHuman = true;
        }

        public static Agent Main => Mission.Current?.MainAgent;

        public int Index { get; }

        public Mission Mission { get; set; }

        private BasicCharacterObject _character;

        public BasicCharacterObject Character
        {
            get => _character;
            set
            {
                _character = value;
                if (value?.Name != null)
                {
                    Name = value.Name.ToString();
                }
            }
        }

        public string Name { get; set; }

        public IAgentOriginBase Origin { get; set; }

        public Team Team { get; set; }

        public Formation Formation
        {
            get => _formation;
            set
            {
                if (_formation == value)
                {
                    return;
                }

                Formation old = _formation;
                _formation = value;
                old?.RemoveUnit(this);
                value?.AddUnit(this);
            }
        }

        public AgentState State { get; set; }

        public bool IsHuman { get; set; }

        public bool IsMount { get; set; }

        public bool IsHero => Character != null && Character.IsHero;

        public bool IsPlayerUnit => Controller == AgentControllerType.Player || IsMainAgent;

        public bool IsMainAgent => Mission != null && Mission.MainAgent == this;

        public bool IsAIControlled => Controller == AgentControllerType.AI;

        public AgentControllerType Controller
        {
            get => _controller;
            set
            {
                AgentControllerType old = _controller;
                _controller = value;
                if (old != value)
                {
                    Mission?.OnAgentControllerChanged(this, old);
                }
            }
        }

        public float Health { get; set; }

        public float HealthLimit { get; set; }

        public float Age { get; set; }

        public bool IsFemale { get; set; }

        public Agent RiderAgent { get; set; }

        public Agent MountAgent { get; set; }

        public bool HasMount => MountAgent != null;

        public MissionEquipment Equipment { get; set; }

        public Equipment SpawnEquipment { get; set; }

        public Vec3 Position { get; set; }

        public Vec3 LookDirection { get; set; }

        public uint ClothingColor1 { get; set; }

        public uint ClothingColor2 { get; set; }

        public Monster Monster { get; set; }

        public BodyProperties BodyPropertiesValue { get; set; }

        public string HorseCreationKey { get; set; }

        public int KillCount { get; set; }

        public bool IsRangedCached => Equipment != null && Equipment.HasRangedWeapon(WeaponClass.Undefined);

        public bool IsPaused { get; private set; }

        public object CurrentlyUsedGameObject { get; set; }

        public bool IsUsingGameObject => CurrentlyUsedGameObject != null;

        public object MoveToGameObject { get; set; }

        public AIStateFlag AIStateFlags { get; set; }

        public EventControlFlag EventControlFlags { get; set; }

        public AIScriptedFrameFlags ScriptedFlags { get; private set; }

        public WatchState CurrentWatchState { get; private set; }

        public bool IsFadingOut { get; private set; }

        public bool IsVisible { get; private set; } = true;

        public bool CanLeadFormationsRemotely { get; private set; }

        public bool IsDetachableFromFormation { get; private set; } = true;

        public bool IsScriptedMovementEnabled { get; private set; }

        public bool IsScriptedCombatMovementEnabled { get; private set; }

        public bool HasTargetFrame { get; private set; }

        public Agent LookAgent { get; set; }

        public Agent TargetAgent { get; set; }

        public bool MaximumSpeedLimitIsMultiplier { get; private set; }

        public RidingOrder.RidingOrderEnum RidingOrder { get; private set; }

        public MovementOrder.MovementOrderEnum BehaviorMovementOrder { get; private set; }

        public ArrangementOrder.ArrangementOrderEnum BehaviorArrangementOrder { get; private set; }

        public int ActionChannel1 { get; private set; } = -1;

        public EquipmentIndex WieldedPrimaryIndex { get; set; } = EquipmentIndex.None;

        public AgentDrivenProperties AgentDrivenProperties { get; } = new AgentDrivenProperties();

        public Action OnAgentWieldedItemChange;

        public Action OnAgentMountedStateChanged;

        public HumanAIComponent HumanAIComponent => GetComponent<HumanAIComponent>();

        public CommonAIComponent CommonAIComponent => GetComponent<CommonAIComponent>();

        public bool IsActive() => State == AgentState.Active;

        public bool IsEnemyOf(Agent otherAgent)
        {
            if (otherAgent == null || Team == null || otherAgent.Team == null)
            {
                return false;
            }

            return Team.IsEnemyOf(otherAgent.Team);
        }

        public bool IsFriendOf(Agent otherAgent)
        {
            if (otherAgent == null || Team == null || otherAgent.Team == null)
            {
                return false;
            }

            return Team.IsFriendOf(otherAgent.Team);
        }

        public T GetComponent<T>() where T : AgentComponent => _components.OfType<T>().FirstOrDefault();

        public void AddComponent(AgentComponent component)
        {
            if (component != null && !_components.Contains(component))
            {
                component.Agent = this;
                _components.Add(component);
            }
        }

        public void RemoveComponent(AgentComponent component)
        {
            if (component != null && _components.Remove(component))
            {
                component.OnComponentRemoved();
            }
        }

        public WorldPosition GetWorldPosition() => new WorldPosition(Position);

        public EquipmentIndex GetPrimaryWieldedItemIndex() => WieldedPrimaryIndex;

        /// <summary>
        /// wieldActionType is ignored in this stub: the first non-empty weapon slot becomes the
        /// primary index at once, with no animation, and only then are the stats model and
        /// OnAgentWieldedItemChange called. With empty equipment, WieldedPrimaryIndex stays as it
        /// was.
        /// </summary>
        public void WieldInitialWeapons(WeaponWieldActionType wieldActionType = WeaponWieldActionType.InstantAfterPickUp)
        {
            if (Equipment == null)
            {
                return;
            }

            for (EquipmentIndex i = EquipmentIndex.WeaponItemBeginSlot; i < EquipmentIndex.NumAllWeaponSlots; i++)
            {
                if (!Equipment[i].IsEmpty)
                {
                    WieldedPrimaryIndex = i;
                    OnAgentWieldedItemChange?.Invoke();
                    MissionGameModels.Current?.AgentStatCalculateModel?.UpdateAgentStats(this, AgentDrivenProperties);
                    return;
                }
            }
        }

        public void ChangeWeaponHitPoints(EquipmentIndex slotIndex, short hitPoints)
        {
            MissionWeapon weapon = Equipment[slotIndex];
            weapon.HitPoints = hitPoints;
            Equipment[slotIndex] = weapon;
        }

        /// <summary>
        /// enforcePrimaryItem is ignored in this stub; only the slot's Amount changes, plus
        /// MaxAmount when the new amount exceeds it.
        /// </summary>
        public void SetWeaponAmountInSlot(EquipmentIndex equipmentSlot, short amount, bool enforcePrimaryItem)
        {
            MissionWeapon weapon = Equipment[equipmentSlot];
            weapon.Amount = amount;
            if (weapon.MaxAmount < amount)
            {
                weapon.MaxAmount = amount;
            }

            Equipment[equipmentSlot] = weapon;
        }

        /// <summary>
        /// hideInstantly is only passed on to the mount: the agent is hidden and removed from the
        /// mission as Deleted at once, with no gradual fade like the one the host gives when
        /// hideInstantly is false.
        /// </summary>
        public void FadeOut(bool hideInstantly, bool hideMount = true)
        {
            IsFadingOut = true;
            IsVisible = false;
            Mission?.RemoveAgent(this, null, AgentState.Deleted, default(KillingBlow));
            if (hideMount && MountAgent != null)
            {
                MountAgent.FadeOut(hideInstantly, false);
            }
        }

        public void FadeIn()
        {
            IsFadingOut = false;
            IsVisible = true;
        }

        public void SetWatchState(WatchState watchState) => CurrentWatchState = watchState;

        public void ClearTargetFrame() => HasTargetFrame = false;

        public void DisableScriptedMovement() => IsScriptedMovementEnabled = false;

        public void DisableScriptedCombatMovement() => IsScriptedCombatMovementEnabled = false;

        public void SetScriptedFlags(AIScriptedFrameFlags flags) => ScriptedFlags = flags;

        /// <summary>
        /// The limit is only stored; nothing in this stub reads _maximumSpeedLimit back, so the
        /// agent's speed is unaffected, unlike the host, where it caps movement.
        /// </summary>
        public void SetMaximumSpeedLimit(float maximumSpeedLimit, bool isMultiplier)
        {
            _maximumSpeedLimit = maximumSpeedLimit;
            MaximumSpeedLimitIsMultiplier = isMultiplier;
        }

        public void SetCanLeadFormationsRemotely(bool value) => CanLeadFormationsRemotely = value;

        public void SetDetachableFromFormation(bool value) => IsDetachableFromFormation = value;

        public void TryAttachToFormation()
        {
            if (Formation == null && Team != null && Team.Formations.Any())
            {
                Formation = Team.Formations.First();
            }
        }

        public void SetRidingOrder(RidingOrder.RidingOrderEnum ridingOrder) => RidingOrder = ridingOrder;

        public void RefreshBehaviorValues(MovementOrder.MovementOrderEnum movementOrder, ArrangementOrder.ArrangementOrderEnum arrangementOrder)
        {
            BehaviorMovementOrder = movementOrder;
            BehaviorArrangementOrder = arrangementOrder;
        }

        public void SetIsAIPaused(bool isPaused) => IsPaused = isPaused;

        /// <summary>
        /// Both flags are ignored. The only effect is to tell the formation that its units changed,
        /// not the host's recomputation of the agent's cached values.
        /// </summary>
        public void ForceUpdateCachedAndFormationValues(bool updateOnlyMovement, bool arrangementChangeAllowed)
        {
            Formation?.OnUnitAddedOrRemoved();
        }

        public void ForceAiBehaviorSelection()
        {
            if (Formation != null)
            {
                MovementOrder order = Formation.GetReadonlyMovementOrderReference();
                BehaviorMovementOrder = order.OrderEnum;
                BehaviorArrangementOrder = Formation.ArrangementOrder.OrderEnum;
            }
        }

        public void HandleStopUsingAction() => CurrentlyUsedGameObject = null;

        public bool AIMoveToGameObjectIsEnabled() => MoveToGameObject != null;

        public void AIMoveToGameObjectDisable() => MoveToGameObject = null;

        public void ResetLookAgent() => LookAgent = null;

        public void InvalidateTargetAgent() => TargetAgent = null;

        /// <summary>
        /// Does nothing in this stub, so the AI's weapon choice is never reset, unlike the host,
        /// where the AI chooses its weapons again.
        /// </summary>
        public void InvalidateAIWeaponSelections()
        {
        }

        /// <summary>
        /// No animation plays in this stub: only channel 1 records the action's Index, every timing
        /// and priority argument is ignored, and the result is always true. The host can refuse a
        /// lower-priority action and return false.
        /// </summary>
        public bool SetActionChannel(int channelNo, ref ActionIndexCache actionIndexCache, bool ignorePriority = false, ulong additionalFlags = 0UL, float blendWithNextActionFactor = 0f, float actionSpeed = 1f, float blendInPeriod = -0.2f, float blendOutPeriodToNoAnim = 0.4f, float startProgress = 0f, bool useLinearSmoothing = false, float blendOutPeriod = -0.2f)
        {
            if (channelNo == 1)
            {
                ActionChannel1 = actionIndexCache.Index;
            }

            return true;
        }

        public override string ToString() => Name;
    }

    public struct ActionIndexCache
    {
        public ActionIndexCache(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        public int Index { get; }

        public static readonly ActionIndexCache act_none = new ActionIndexCache("act_none", -1);
    }

    public struct WorldPosition
    {
        public WorldPosition(Vec3 position)
        {
            Position = position;
        }

        public Vec3 Position { get; set; }
    }

    public partial class AgentComponent
    {
        public Agent Agent;

        protected AgentComponent(Agent agent)
        {
            Agent = agent;
        }

        public virtual void Initialize()
        {
        }

        public virtual void OnComponentRemoved()
        {
        }
    }

    public partial class CommonAIComponent : AgentComponent
    {
        public CommonAIComponent(Agent agent) : base(agent)
        {
        }

        public float InitialMorale { get; set; } = 50f;

        public float Morale { get; set; } = 50f;

        public float PanicMoraleThreshold { get; set; } = 0.01f;

        public bool IsPanicked { get; private set; }

        public bool IsRetreating { get; private set; }

        public override void Initialize()
        {
            BattleMoraleModel model = MissionGameModels.Current?.BattleMoraleModel;
            Morale = model != null ? model.GetEffectiveInitialMorale(Agent, InitialMorale) : InitialMorale;
            IsPanicked = false;
            IsRetreating = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanPanic()
        {
            BattleMoraleModel model = MissionGameModels.Current?.BattleMoraleModel;
            return model == null || model.CanPanicDueToMorale(Agent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Panic()
        {
            if (IsPanicked)
            {
                return;
            }

            IsPanicked = true;
            Retreat();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Retreat()
        {
            IsRetreating = true;
            Agent.Formation = null;
        }

        public void Tick(float dt)
        {
            if (!IsPanicked && Morale <= PanicMoraleThreshold && CanPanic())
            {
                Panic();
            }
        }
    }

    public partial class HumanAIComponent : AgentComponent
    {
        public HumanAIComponent(Agent agent) : base(agent)
        {
        }

        public bool IsPickUpDisabled { get; private set; }

        public override void Initialize()
        {
            IsPickUpDisabled = false;
        }

        public void DisablePickUpForAgentIfNeeded()
        {
            IsPickUpDisabled = Agent != null && Agent.MountAgent != null;
        }
    }

    public partial class VictoryComponent : AgentComponent
    {
        public VictoryComponent(Agent agent) : base(agent)
        {
        }
    }

    public partial class AgentBuildData
    {
        public AgentBuildData(BasicCharacterObject characterObject)
        {
            AgentCharacter = characterObject;
        }

        public BasicCharacterObject AgentCharacter { get; private set; }

        public IAgentOriginBase AgentOrigin { get; private set; }

        public Team AgentTeam { get; private set; }

        public Formation AgentFormation { get; private set; }

        public Vec3? AgentInitialPosition { get; private set; }

        public Vec2? AgentInitialDirection { get; private set; }

        public Equipment AgentOverridenSpawnEquipment { get; private set; }

        public BodyProperties AgentBodyProperties { get; private set; }

        public bool BodyPropertiesOverriden { get; private set; }

        public uint AgentClothingColor1 { get; private set; }

        public uint AgentClothingColor2 { get; private set; }

        public bool AgentNoHorses { get; private set; }

        public AgentControllerType AgentController { get; private set; } = AgentControllerType.AI;

        public Monster AgentMonster { get; private set; }

        public int? AgentAge { get; private set; }

        public bool? AgentIsFemale { get; private set; }

        public bool AgentFixedEquipment { get; private set; }

        public string AgentMountKey { get; private set; }

        public AgentBuildData TroopOrigin(IAgentOriginBase troopOrigin)
        {
            AgentOrigin = troopOrigin;
            return this;
        }

        public AgentBuildData Team(Team team)
        {
            AgentTeam = team;
            return this;
        }

        public AgentBuildData Formation(Formation formation)
        {
            AgentFormation = formation;
            return this;
        }

        public AgentBuildData InitialPosition(ref Vec3 position)
        {
            AgentInitialPosition = position;
            return this;
        }

        public AgentBuildData InitialDirection(in Vec2 direction)
        {
            AgentInitialDirection = direction;
            return this;
        }

        public AgentBuildData Equipment(Equipment equipment)
        {
            AgentOverridenSpawnEquipment = equipment;
            return this;
        }

        public AgentBuildData BodyProperties(BodyProperties bodyProperties)
        {
            AgentBodyProperties = bodyProperties;
            BodyPropertiesOverriden = true;
            return this;
        }

        public AgentBuildData ClothingColor1(uint color)
        {
            AgentClothingColor1 = color;
            return this;
        }

        public AgentBuildData ClothingColor2(uint color)
        {
            AgentClothingColor2 = color;
            return this;
        }

        public AgentBuildData NoHorses(bool noHorses)
        {
            AgentNoHorses = noHorses;
            return this;
        }

        public AgentBuildData Controller(AgentControllerType controller)
        {
            AgentController = controller;
            return this;
        }

        public AgentBuildData Monster(Monster monster)
        {
            AgentMonster = monster;
            return this;
        }

        public AgentBuildData Age(int age)
        {
            AgentAge = age;
            return this;
        }

        public AgentBuildData IsFemale(bool isFemale)
        {
            AgentIsFemale = isFemale;
            return this;
        }

        public AgentBuildData FixedEquipment(bool fixedEquipment)
        {
            AgentFixedEquipment = fixedEquipment;
            return this;
        }

        public AgentBuildData MountKey(string mountKey)
        {
            AgentMountKey = mountKey;
            return this;
        }
    }

    public partial class AgentDrivenProperties
    {
        public float MaxSpeedMultiplier { get; set; } = 1f;

        public float CombatMaxSpeedMultiplier { get; set; } = 1f;

        public float SwingSpeedMultiplier { get; set; } = 1f;

        public float ThrustOrRangedReadySpeedMultiplier { get; set; } = 1f;

        public float ReloadSpeed { get; set; } = 1f;

        public float MountSpeed { get; set; } = 1f;

        public float MountManeuver { get; set; } = 1f;

        public float MountChargeDamage { get; set; } = 1f;

        public float ArmorHead { get; set; }

        public float ArmorTorso { get; set; }

        public float ArmorArms { get; set; }

        public float ArmorLegs { get; set; }
    }

    public partial interface IAgentOriginBase
    {
        object BattleCombatant { get; }

        void SetKilled();
    }

    public partial interface IDetachment
    {
    }
}
