// Stand-in for the game host's API (TaleWorlds.MountAndBlade missions): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace TaleWorlds.MountAndBlade
{
    public partial class Mission
    {
        public enum MissionCombatType
        {
            Combat,
            ArenaCombat,
            NoCombat
        }

        public partial class Missile
        {
            public Missile(Mission mission, int index, Agent shooterAgent, MissionWeapon weapon, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, MissionObject missionObjectToIgnore)
            {
                Mission = mission;
                Index = index;
                ShooterAgent = shooterAgent;
                Weapon = weapon;
                Position = position;
                Velocity = velocity;
                Orientation = orientation;
                HasRigidBody = hasRigidBody;
                MissionObjectToIgnore = missionObjectToIgnore;
                Entity = new GameEntity();
            }

            public Mission Mission { get; }

            public int Index { get; }

            public Agent ShooterAgent { get; }

            public MissionWeapon Weapon { get; set; }

            public Vec3 Position { get; set; }

            public Vec3 Velocity { get; set; }

            public Mat3 Orientation { get; set; }

            public bool HasRigidBody { get; set; }

            public MissionObject MissionObjectToIgnore { get; }

            public GameEntity Entity { get; set; }

            public Vec3 GetPosition() => Position;

            public Vec3 GetVelocity() => Velocity;

            public bool GetHasRigidBody() => HasRigidBody;
        }

        public partial struct TimeSpeedRequest
        {
            public TimeSpeedRequest(float requestedTime, int requestID)
            {
                RequestedTimeSpeed = requestedTime;
                RequestID = requestID;
            }

            public float RequestedTimeSpeed { get; }

            public int RequestID { get; }
        }

        private readonly List<MissionBehavior> _missionBehaviors = new List<MissionBehavior>();
        private readonly List<TimeSpeedRequest> _timeSpeedRequests = new List<TimeSpeedRequest>();
        private Agent _mainAgent;
        private int _nextAgentIndex;
        private int _nextMissileIndex;

        public Mission(string sceneName = "", MissionMode mode = MissionMode.Battle, MissionCombatType combatType = MissionCombatType.Combat)
        {
            SceneName = sceneName ?? string.Empty;
            Mode = mode;
            CombatType = combatType;
            Current = this;
        }

        public static Mission Current { get; set; }

        public string SceneName { get; set; }

        public MissionMode Mode { get; set; }

        public MissionCombatType CombatType { get; set; }

        public bool IsFieldBattle { get; set; }

        public bool IsSiegeBattle { get; set; }

        public bool IsDeploymentFinished { get; private set; }

        public bool IsMissionEnding { get; private set; }

        public bool MissionIsEnding => IsMissionEnding;

        public bool MissionEnded { get; private set; }

        public bool IsFastForward { get; private set; }

        public bool IsInitialized { get; private set; }

        public float CurrentTime { get; private set; }

        public MissionResult MissionResult { get; private set; }

        public List<Agent> Agents { get; } = new List<Agent>();

        public List<Agent> AllAgents { get; } = new List<Agent>();

        public List<Team> Teams { get; } = new List<Team>();

        public List<Missile> MissilesList { get; } = new List<Missile>();

        public List<MissionBehavior> MissionBehaviors => _missionBehaviors;

        public Team PlayerTeam { get; set; }

        public Team PlayerEnemyTeam => PlayerTeam == null ? null : Teams.FirstOrDefault(t => t.IsEnemyOf(PlayerTeam));

        public Agent MainAgent
        {
            get => _mainAgent;
            set
            {
                Agent oldAgent = _mainAgent;
                _mainAgent = value;
                if (oldAgent != value)
                {
                    OnMainAgentChanged?.Invoke(oldAgent);
                }
            }
        }

        public event Action<Agent> OnMainAgentChanged;

        public float TimeSpeed => _timeSpeedRequests.Count == 0 ? 1f : _timeSpeedRequests.Min(r => r.RequestedTimeSpeed);

        public Team AddTeam(BattleSideEnum side)
        {
            Team team = new Team(this, side, Teams.Count);
            Teams.Add(team);
            return team;
        }

        public void AddMissionBehavior(MissionBehavior missionBehavior)
        {
            if (missionBehavior == null || _missionBehaviors.Contains(missionBehavior))
            {
                return;
            }

            missionBehavior.Mission = this;
            _missionBehaviors.Add(missionBehavior);
            if (IsInitialized)
            {
                missionBehavior.OnCreated();
                missionBehavior.OnBehaviorInitialize();
                missionBehavior.OnAfterMissionCreated();
            }
        }

        public T GetMissionBehavior<T>() where T : class => _missionBehaviors.OfType<T>().FirstOrDefault();

        public bool HasMissionBehavior<T>() where T : class => GetMissionBehavior<T>() != null;

        public void SetFastForwardingFromUI(bool fastForwarding) => IsFastForward = fastForwarding;

        public void AddTimeSpeedRequest(TimeSpeedRequest request)
        {
            _timeSpeedRequests.RemoveAll(r => r.RequestID == request.RequestID);
            _timeSpeedRequests.Add(request);
        }

        public bool GetRequestedTimeSpeed(int timeSpeedRequestID, out float requestedTime)
        {
            foreach (TimeSpeedRequest request in _timeSpeedRequests)
            {
                if (request.RequestID == timeSpeedRequestID)
                {
                    requestedTime = request.RequestedTimeSpeed;
                    return true;
                }
            }

            requestedTime = 0f;
            return false;
        }

        public void RemoveTimeSpeedRequest(int timeSpeedRequestID) => _timeSpeedRequests.RemoveAll(r => r.RequestID == timeSpeedRequestID);

        public Missile AddCustomMissile(Agent shooterAgent, MissionWeapon missileWeapon, Vec3 position, Vec3 direction, Mat3 orientation, float baseSpeed, float speed, bool addRigidBody, MissionObject missionObjectToIgnore, int forcedMissileIndex = -1)
        {
            int index = forcedMissileIndex >= 0 ? forcedMissileIndex : _nextMissileIndex++;
            if (forcedMissileIndex >= _nextMissileIndex)
            {
                _nextMissileIndex = forcedMissileIndex + 1;
            }

            Missile missile = new Missile(this, index, shooterAgent, missileWeapon, position, direction * speed, orientation, addRigidBody, missionObjectToIgnore);
            MissilesList.Add(missile);
            return missile;
        }

        // Stand-in only: runs the creation hooks of every behaviour, as the host does once the
        // modules have added their behaviours in OnMissionBehaviorInitialize.
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;
            Current = this;
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnCreated();
            }

            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnBehaviorInitialize();
            }

            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAfterMissionCreated();
            }
        }

        // Stand-in only: builds an agent (and its mount) the way the host spawns troops: the stat
        // model initialises it, then every behaviour's OnAgentBuild runs.
        public Agent SpawnAgent(AgentBuildData agentBuildData, bool spawnFromAgentVisuals = false)
        {
            BasicCharacterObject character = agentBuildData.AgentCharacter;
            Agent agent = new Agent(_nextAgentIndex++, character, this)
            {
                IsHuman = true,
                Origin = agentBuildData.AgentOrigin,
                Team = agentBuildData.AgentTeam,
                SpawnEquipment = agentBuildData.AgentOverridenSpawnEquipment,
                ClothingColor1 = agentBuildData.AgentClothingColor1,
                ClothingColor2 = agentBuildData.AgentClothingColor2,
                Monster = agentBuildData.AgentMonster,
                HorseCreationKey = agentBuildData.AgentMountKey
            };
            if (agentBuildData.BodyPropertiesOverriden)
            {
                agent.BodyPropertiesValue = agentBuildData.AgentBodyProperties;
            }

            agent.Age = agentBuildData.AgentAge ?? character?.Age ?? agent.Age;

            agent.IsFemale = agentBuildData.AgentIsFemale ?? (character != null && character.IsFemale);
            if (agentBuildData.AgentInitialPosition.HasValue)
            {
                agent.Position = agentBuildData.AgentInitialPosition.Value;
            }

            if (agentBuildData.AgentInitialDirection.HasValue)
            {
                Vec2 direction = agentBuildData.AgentInitialDirection.Value;
                agent.LookDirection = new Vec3(direction.x, direction.y);
            }

            FillMissionEquipment(agent);
            agent.AddComponent(new CommonAIComponent(agent));
            agent.AddComponent(new HumanAIComponent(agent));
            AddAgent(agent);
            agent.Controller = agentBuildData.AgentController;
            agent.Formation = agentBuildData.AgentFormation;

            Agent mount = null;
            if (!agentBuildData.AgentNoHorses && agent.SpawnEquipment != null)
            {
                EquipmentElement horse = agent.SpawnEquipment[EquipmentIndex.ArmorItemEndSlot];
                if (!horse.IsEmpty && horse.Item != null)
                {
                    mount = new Agent(_nextAgentIndex++, null, this)
                    {
                        IsHuman = false,
                        IsMount = true,
                        Name = horse.Item.Name?.ToString() ?? string.Empty,
                        Team = agent.Team,
                        Position = agent.Position,
                        LookDirection = agent.LookDirection,
                        RiderAgent = agent
                    };
                    agent.MountAgent = mount;
                    AddAgent(mount);
                }
            }

            InitializeAgentStats(agent, agentBuildData);
            if (mount != null)
            {
                InitializeAgentStats(mount, agentBuildData);
            }

            agent.CommonAIComponent?.Initialize();
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAgentBuild(agent, null);
            }

            if (mount != null)
            {
                foreach (MissionBehavior behavior in _missionBehaviors.ToList())
                {
                    behavior.OnAgentBuild(mount, null);
                }
            }

            if (agentBuildData.AgentController == AgentControllerType.Player && MainAgent == null)
            {
                MainAgent = agent;
            }

            return agent;
        }

        private static void FillMissionEquipment(Agent agent)
        {
            Equipment spawnEquipment = agent.SpawnEquipment;
            if (spawnEquipment == null)
            {
                return;
            }

            for (EquipmentIndex i = EquipmentIndex.WeaponItemBeginSlot; i < EquipmentIndex.NumAllWeaponSlots; i++)
            {
                EquipmentElement element = spawnEquipment[i];
                if (!element.IsEmpty && element.Item != null)
                {
                    agent.Equipment[i] = new MissionWeapon(element.Item, element.ItemModifier, null);
                }
            }

            // A bow or crossbow shoots the ammunition of its kind that the agent carries.
            for (EquipmentIndex i = EquipmentIndex.WeaponItemBeginSlot; i < EquipmentIndex.NumAllWeaponSlots; i++)
            {
                MissionWeapon weapon = agent.Equipment[i];
                WeaponClass ammoClass = weapon.CurrentUsageItem?.WeaponClass == WeaponClass.Bow ? WeaponClass.Arrow
                    : weapon.CurrentUsageItem?.WeaponClass == WeaponClass.Crossbow ? WeaponClass.Bolt : WeaponClass.Undefined;
                for (EquipmentIndex j = EquipmentIndex.WeaponItemBeginSlot; ammoClass != WeaponClass.Undefined && j < EquipmentIndex.NumAllWeaponSlots; j++)
                {
                    if (agent.Equipment[j].CurrentUsageItem?.WeaponClass == ammoClass)
                    {
                        weapon.AmmoWeapon = agent.Equipment[j];
                        agent.Equipment[i] = weapon;
                        break;
                    }
                }
            }
        }

        private static void InitializeAgentStats(Agent agent, AgentBuildData agentBuildData)
        {
            AgentStatCalculateModel model = MissionGameModels.Current?.AgentStatCalculateModel;
            if (model == null)
            {
                return;
            }

            model.InitializeAgentStats(agent, agent.SpawnEquipment, agent.AgentDrivenProperties, agentBuildData);
            model.InitializeMissionEquipment(agent);
            model.UpdateAgentStats(agent, agent.AgentDrivenProperties);
        }

        private void AddAgent(Agent agent)
        {
            Agents.Add(agent);
            AllAgents.Add(agent);
            agent.Team?.AddAgent(agent);
        }

        // Stand-in only: the host's deployment phase ending.
        public void FinishDeployment()
        {
            IsDeploymentFinished = true;
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnDeploymentFinished();
            }
        }

        // Stand-in only: a mission frame. Advances mission time, ticks morale and team AI, then
        // every behaviour's OnMissionTick.
        public void Tick(float dt)
        {
            CurrentTime += dt * TimeSpeed;
            foreach (Agent agent in Agents.ToList())
            {
                if (agent.IsActive() && agent.IsAIControlled)
                {
                    agent.CommonAIComponent?.Tick(dt);
                }
            }

            foreach (Team team in Teams.ToList())
            {
                team.TeamAI?.Tick(dt);
            }

            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnMissionTick(dt);
            }
        }

        // Stand-in only: an agent fires a missile from the given slot. The missile is added to
        // MissilesList, then every behaviour's OnAgentShootMissile runs.
        public Missile ShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex = -1)
        {
            MissionWeapon weapon = shooterAgent.Equipment[weaponIndex];
            MissionWeapon ammo = weapon.CurrentUsageItem != null && weapon.CurrentUsageItem.IsConsumable ? weapon : weapon.AmmoWeapon;
            Vec3 direction = velocity;
            float speed = direction.Normalize();
            Missile missile = AddCustomMissile(shooterAgent, ammo, position, direction, orientation, speed, speed, hasRigidBody, null, forcedMissileIndex);
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAgentShootMissile(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex);
            }

            return missile;
        }

        // Stand-in only: a missile lands. A missile that reaches a victim hits it as HitAgent
        // does (the blow is worked out when it lands), then every behaviour's OnMissileHit runs
        // with the collision's damage, and the missile leaves MissilesList.
        public Blow MissileHit(Missile missile, Agent victim, bool isCanceled, AttackCollisionData collisionData)
        {
            collisionData.IsMissile = true;
            collisionData.AffectorWeaponSlotOrMissileIndex = missile.Index;
            if (collisionData.MissileSpeed <= 0f)
            {
                Vec3 velocity = missile.Velocity;
                collisionData.MissileSpeed = velocity.Normalize();
            }

            Blow blow = default(Blow);
            if (!isCanceled && victim != null)
            {
                blow = HitAgent(victim, missile.ShooterAgent, missile.Weapon, collisionData);
                collisionData.InflictedDamage = blow.InflictedDamage;
            }

            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnMissileHit(missile.ShooterAgent, victim, isCanceled, collisionData);
            }

            MissilesList.Remove(missile);
            return blow;
        }

        // Stand-in only: one blow lands on an agent. The strike-magnitude model gives the
        // magnitude, the apply-damage model can ignore or change the damage, health drops, every
        // behaviour's OnAgentHit runs, and an agent brought to zero health is killed.
        public Blow HitAgent(Agent victim, Agent attacker, in MissionWeapon attackerWeapon, AttackCollisionData collisionData)
        {
            AttackInformation attackInformation = new AttackInformation(attacker, victim);
            StrikeMagnitudeCalculationModel strikeModel = MissionGameModels.Current?.StrikeMagnitudeCalculationModel;
            AgentApplyDamageModel damageModel = MissionGameModels.Current?.AgentApplyDamageModel;

            float magnitude = collisionData.BaseMagnitude;
            if (strikeModel != null && magnitude <= 0f)
            {
                if (collisionData.IsMissile)
                {
                    magnitude = strikeModel.CalculateStrikeMagnitudeForMissile(attackInformation, collisionData, attackerWeapon, collisionData.MissileSpeed);
                }
                else if (attackerWeapon.IsEmpty)
                {
                    magnitude = strikeModel.CalculateStrikeMagnitudeForUnarmedAttack(attackInformation, collisionData, 1f, 1f);
                }
                else if (collisionData.StrikeType == StrikeType.Thrust)
                {
                    magnitude = strikeModel.CalculateStrikeMagnitudeForThrust(attackInformation, collisionData, attackerWeapon, collisionData.ThrustSpeed, 0f);
                }
                else
                {
                    magnitude = strikeModel.CalculateStrikeMagnitudeForSwing(attackInformation, collisionData, attackerWeapon, collisionData.SwingSpeed, collisionData.ImpactPointAsPercent, 0f);
                }
            }

            float damage = collisionData.InflictedDamage > 0 ? collisionData.InflictedDamage : magnitude;
            if (collisionData.InflictedDamage <= 0 && strikeModel != null)
            {
                damage = strikeModel.ComputeRawDamage(collisionData.DamageType, magnitude, collisionData.ArmorAmountFloat, 0f);
            }

            if (damageModel != null)
            {
                if (damageModel.IsDamageIgnored(attackInformation, collisionData))
                {
                    damage = 0f;
                }
                else
                {
                    damage = damageModel.ApplyDamageAmplifications(attackInformation, collisionData, damage);
                    damage = damageModel.ApplyDamageScaling(attackInformation, collisionData, damage);
                    damage = damageModel.ApplyDamageReductions(attackInformation, collisionData, damage);
                    damage = damageModel.ApplyGeneralDamageModifiers(attackInformation, collisionData, damage);
                }
            }

            Blow blow = new Blow(attacker?.Index ?? -1)
            {
                InflictedDamage = Math.Max(0, (int)damage),
                BaseMagnitude = magnitude,
                DamageType = collisionData.DamageType,
                StrikeType = collisionData.StrikeType,
                VictimBodyPart = collisionData.VictimHitBodyPart,
                WeaponClass = attackerWeapon.CurrentUsageItem != null ? (int)attackerWeapon.CurrentUsageItem.WeaponClass : 0,
                IsMissile = collisionData.IsMissile,
                IsFallDamage = collisionData.IsFallDamage
            };

            victim.Health = Math.Max(0f, victim.Health - blow.InflictedDamage);
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAgentHit(victim, attacker, attackerWeapon, blow, collisionData);
            }

            if (victim.Health <= 0f && victim.IsActive())
            {
                if (attacker != null)
                {
                    attacker.KillCount++;
                }

                RemoveAgent(victim, attacker, AgentState.Killed, new KillingBlow(blow, attacker, victim));
            }

            return blow;
        }

        // Stand-in only: an agent leaves the mission (killed, wounded, routed or deleted). Its
        // origin learns of a death, the morale model answers for the teams, then every
        // behaviour's OnAgentRemoved runs.
        public void RemoveAgent(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            if (affectedAgent == null || !affectedAgent.IsActive())
            {
                return;
            }

            affectedAgent.State = agentState == AgentState.Active ? AgentState.Deleted : agentState;
            Agents.Remove(affectedAgent);
            affectedAgent.Formation = null;
            affectedAgent.Team?.RemoveAgent(affectedAgent);
            if (agentState == AgentState.Killed)
            {
                affectedAgent.Origin?.SetKilled();
            }

            if (agentState == AgentState.Killed || agentState == AgentState.Unconscious)
            {
                ApplyMoraleChange(affectedAgent, affectorAgent, agentState, killingBlow);
            }

            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAgentRemoved(affectedAgent, affectorAgent, agentState, killingBlow);
            }

            if (affectedAgent == MainAgent)
            {
                MainAgent = null;
            }
        }

        private void ApplyMoraleChange(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            BattleMoraleModel model = MissionGameModels.Current?.BattleMoraleModel;
            if (model == null || affectedAgent.Team == null)
            {
                return;
            }

            (float affectedSideChange, float affectorSideChange) = model.CalculateMaxMoraleChangeDueToAgentIncapacitated(affectedAgent, agentState, affectorAgent, killingBlow);
            foreach (Agent agent in Agents)
            {
                CommonAIComponent component = agent.CommonAIComponent;
                if (component == null || agent.Team == null)
                {
                    continue;
                }

                if (agent.Team == affectedAgent.Team)
                {
                    component.Morale += model.CalculateMoraleChangeToCharacter(agent, affectedSideChange);
                }
                else if (affectorAgent?.Team != null && agent.Team == affectorAgent.Team)
                {
                    component.Morale += model.CalculateMoraleChangeToCharacter(agent, affectorSideChange);
                }
            }
        }

        // Stand-in only: the host fixing the battle outcome.
        public void SetMissionResult(MissionResult missionResult)
        {
            MissionResult = missionResult;
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnMissionResultReady(missionResult);
            }
        }

        // Stand-in only: the fighting is over.
        public void EndBattle()
        {
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnBattleEnded();
            }
        }

        // Stand-in only: the mission closes. Every behaviour's OnEndMission runs, then each is
        // removed (OnRemoveBehavior) and Mission.Current is cleared.
        public void EndMission()
        {
            if (MissionEnded)
            {
                return;
            }

            IsMissionEnding = true;
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.EndMissionInternal();
            }

            MissionEnded = true;
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnRemoveBehavior();
            }

            if (Current == this)
            {
                Current = null;
            }
        }

        internal void OnAgentControllerChanged(Agent agent, AgentControllerType oldController)
        {
            foreach (MissionBehavior behavior in _missionBehaviors.ToList())
            {
                behavior.OnAgentControllerChanged(agent, oldController);
            }
        }
    }

    public abstract partial class MissionBehavior
    {
        public Mission Mission { get; set; }

        public virtual void OnCreated()
        {
        }

        public virtual void OnBehaviorInitialize()
        {
        }

        public virtual void OnAfterMissionCreated()
        {
        }

        public virtual void OnRemoveBehavior()
        {
        }

        public virtual void OnAgentBuild(Agent agent, Banner banner)
        {
        }

        public virtual void OnDeploymentFinished()
        {
        }

        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
        }

        public virtual void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
        }

        public virtual void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
        }

        public virtual void OnMissileHit(Agent attacker, Agent victim, bool isCanceled, AttackCollisionData collisionData)
        {
        }

        public virtual void OnAgentControllerChanged(Agent agent, AgentControllerType oldController)
        {
        }

        public virtual void OnMissionResultReady(MissionResult missionResult)
        {
        }

        public virtual void OnBattleEnded()
        {
        }

        protected virtual void OnEndMission()
        {
        }

        internal void EndMissionInternal() => OnEndMission();
    }

    public abstract partial class MissionLogic : MissionBehavior
    {
    }

    public partial class MissionResult
    {
        public MissionResult(bool playerVictory, bool playerDefeated = false, bool enemyRetreated = false)
        {
            PlayerVictory = playerVictory;
            PlayerDefeated = playerDefeated;
            EnemyRetreated = enemyRetreated;
        }

        public bool PlayerVictory { get; }

        public bool PlayerDefeated { get; }

        public bool EnemyRetreated { get; }
    }

    public partial struct MissionTime : IComparable<MissionTime>
    {
        /// <summary>
        /// This stub stores float seconds. The host's MissionTime stores a count of ticks instead,
        /// so its constructor takes ticks. There, seconds go in through the static
        /// MissionTime.Seconds and come out through ToSeconds, rather than through a Seconds
        /// property.
        /// </summary>
        public MissionTime(float seconds)
        {
            Seconds = seconds;
        }

        public float Seconds { get; }

        public static MissionTime Now => new MissionTime(Mission.Current?.CurrentTime ?? 0f);

        public static MissionTime Zero => new MissionTime(0f);

        public bool IsPast => Now.Seconds >= Seconds;

        public bool IsFuture => !IsPast;

        public static MissionTime SecondsFromNow(float seconds) => new MissionTime(Now.Seconds + seconds);

        public int CompareTo(MissionTime other) => Seconds.CompareTo(other.Seconds);
    }

    public partial class BattleAgentLogic : MissionLogic
    {
        public List<Agent> BuiltAgents { get; } = new List<Agent>();

        public override void OnAgentBuild(Agent agent, Banner banner)
        {
            if (agent != null && !BuiltAgents.Contains(agent))
            {
                BuiltAgents.Add(agent);
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            BuiltAgents.Remove(affectedAgent);
        }
    }

    public partial class AgentHumanAILogic : MissionLogic
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnAgentControllerChanged(Agent agent, AgentControllerType oldController)
        {
            HumanAIComponent component = agent?.HumanAIComponent;
            if (component == null)
            {
                return;
            }

            if (agent.Controller == AgentControllerType.AI && oldController != AgentControllerType.AI)
            {
                agent.OnAgentWieldedItemChange += component.DisablePickUpForAgentIfNeeded;
                agent.OnAgentMountedStateChanged += component.DisablePickUpForAgentIfNeeded;
            }
            else if (agent.Controller != AgentControllerType.AI && oldController == AgentControllerType.AI)
            {
                component.DisablePickUpForAgentIfNeeded();
            }
        }
    }
}
