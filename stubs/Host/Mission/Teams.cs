// Stand-in for the game host's API (TaleWorlds.MountAndBlade teams, formations, orders, tactics): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// Imitates the host's team, formation, order and tactic classes, keeping only plain state and
    /// a few simple rules. A Team builds one Formation per formation class, along with an order
    /// controller and a detachment manager. Each formation holds its units and current orders, and
    /// reruns the movement order's join hook on every unit when that order changes or a unit joins.
    /// The order controller applies an order to the formations it has selected. The team AI picks
    /// the tactic with the highest weight and ticks it, and each tactic orders every nonempty,
    /// AI-controlled formation to charge or retreat.
    /// </summary>
    public enum OrderType
    {
        None,
        Move,
        Charge,
        ChargeWithTarget,
        StandYourGround,
        FollowMe,
        FollowEntity,
        Retreat,
        AdvanceOrFallBack,
        LookAtEnemy,
        LookAtDirection,
        ArrangementLine,
        ArrangementShieldWall,
        FormDeep,
        FormWide,
        Mount,
        Dismount,
        AIControlOn,
        AIControlOff
    }

    public partial struct MovementOrder
    {
        public enum MovementOrderEnum
        {
            Invalid,
            Attach,
            AttackEntity,
            Charge,
            ChargeToTarget,
            Follow,
            FollowEntity,
            Guard,
            Move,
            Retreat,
            Stop,
            Advance,
            FallBack
        }

        public Agent _targetAgent;

        public MovementOrder(MovementOrderEnum orderEnum, Agent targetAgent = null, WorldPosition? position = null)
        {
            OrderEnum = orderEnum;
            _targetAgent = targetAgent;
            Position = position;
        }

        public MovementOrderEnum OrderEnum { get; }

        public WorldPosition? Position { get; }

        public Agent TargetAgent => _targetAgent;

        public OrderType OrderType
        {
            get
            {
                switch (OrderEnum)
                {
                    case MovementOrderEnum.Charge:
                        return OrderType.Charge;
                    case MovementOrderEnum.ChargeToTarget:
                        return OrderType.ChargeWithTarget;
                    case MovementOrderEnum.Follow:
                        return OrderType.FollowMe;
                    case MovementOrderEnum.FollowEntity:
                        return OrderType.FollowEntity;
                    case MovementOrderEnum.Move:
                        return OrderType.Move;
                    case MovementOrderEnum.Retreat:
                        return OrderType.Retreat;
                    case MovementOrderEnum.Stop:
                        return OrderType.StandYourGround;
                    case MovementOrderEnum.Advance:
                    case MovementOrderEnum.FallBack:
                        return OrderType.AdvanceOrFallBack;
                    default:
                        return OrderType.None;
                }
            }
        }

        public static MovementOrder MovementOrderCharge => new MovementOrder(MovementOrderEnum.Charge);

        public static MovementOrder MovementOrderRetreat => new MovementOrder(MovementOrderEnum.Retreat);

        public static MovementOrder MovementOrderStop => new MovementOrder(MovementOrderEnum.Stop);

        public static MovementOrder MovementOrderMove(WorldPosition position) => new MovementOrder(MovementOrderEnum.Move, null, position);

        public static MovementOrder MovementOrderFollow(Agent targetAgent) => new MovementOrder(MovementOrderEnum.Follow, targetAgent);

        public void OnUnitJoinOrLeave(Formation formation, Agent unit, bool isJoining)
        {
            if (unit != null && isJoining)
            {
                unit.RefreshBehaviorValues(OrderEnum, formation?.ArrangementOrder.OrderEnum ?? ArrangementOrder.ArrangementOrderEnum.Line);
            }
        }
    }

    public partial struct ArrangementOrder
    {
        public enum ArrangementOrderEnum
        {
            Circle,
            Column,
            Line,
            Loose,
            Scatter,
            ShieldWall,
            Skein,
            Square
        }

        public ArrangementOrder(ArrangementOrderEnum orderEnum)
        {
            OrderEnum = orderEnum;
        }

        public ArrangementOrderEnum OrderEnum { get; }

        public static ArrangementOrder ArrangementOrderLine => new ArrangementOrder(ArrangementOrderEnum.Line);

        public static ArrangementOrder ArrangementOrderShieldWall => new ArrangementOrder(ArrangementOrderEnum.ShieldWall);
    }

    public partial struct FormOrder
    {
        public enum FormOrderEnum
        {
            Deep,
            Wide,
            Wider,
            Custom
        }

        public FormOrder(FormOrderEnum orderEnum)
        {
            OrderEnum = orderEnum;
        }

        public FormOrderEnum OrderEnum { get; }

        public static FormOrder FormOrderWide => new FormOrder(FormOrderEnum.Wide);
    }

    public partial struct RidingOrder
    {
        public enum RidingOrderEnum
        {
            Free,
            Mount,
            Dismount
        }

        public RidingOrder(RidingOrderEnum orderEnum)
        {
            OrderEnum = orderEnum;
        }

        public RidingOrderEnum OrderEnum { get; }

        public static RidingOrder RidingOrderFree => new RidingOrder(RidingOrderEnum.Free);
    }

    public partial class Formation
    {
        private readonly List<Agent> _units = new List<Agent>();
        private MovementOrder _movementOrder = MovementOrder.MovementOrderStop;

        public Formation(Team team, FormationClass formationIndex)
        {
            Team = team;
            FormationIndex = formationIndex;
            IsAIControlled = true;
        }

        public Team Team { get; }

        public FormationClass FormationIndex { get; }

        public IReadOnlyList<Agent> Units => _units;

        public int CountOfUnits => _units.Count;

        public Agent PlayerOwner { get; set; }

        public Agent Captain { get; set; }

        public bool IsAIControlled { get; private set; }

        public bool IsPlayerTroopInFormation => _units.Any(u => u.IsPlayerUnit);

        public ArrangementOrder ArrangementOrder { get; private set; } = ArrangementOrder.ArrangementOrderLine;

        public FormOrder FormOrder { get; private set; } = FormOrder.FormOrderWide;

        public RidingOrder RidingOrder { get; private set; } = RidingOrder.RidingOrderFree;

        public WorldPosition? OrderPosition { get; private set; }

        public Vec2? Direction { get; private set; }

        public int? UnitSpacing { get; private set; }

        public ref readonly MovementOrder GetReadonlyMovementOrderReference() => ref _movementOrder;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMovementOrder(MovementOrder input)
        {
            _movementOrder = input;
            foreach (Agent unit in _units.ToList())
            {
                input.OnUnitJoinOrLeave(this, unit, true);
            }
        }

        public void SetArrangementOrder(ArrangementOrder order) => ArrangementOrder = order;

        public void SetFormOrder(FormOrder order, bool automaticOffhand = true) => FormOrder = order;

        public void SetRidingOrder(RidingOrder order) => RidingOrder = order;

        public void SetControlledByAI(bool isControlledByAI, bool enforceNotSplittableByAI = false) => IsAIControlled = isControlledByAI;

        public void SetPositioning(WorldPosition? position = null, Vec2? direction = null, int? unitSpacing = null)
        {
            if (position.HasValue)
            {
                OrderPosition = position;
            }

            if (direction.HasValue)
            {
                Direction = direction;
            }

            if (unitSpacing.HasValue)
            {
                UnitSpacing = unitSpacing;
            }
        }

        public void OnUnitAddedOrRemoved()
        {
            _units.RemoveAll(u => u == null || !u.IsActive() || u.Formation != this);
        }

        internal void AddUnit(Agent unit)
        {
            if (!_units.Contains(unit))
            {
                _units.Add(unit);
                _movementOrder.OnUnitJoinOrLeave(this, unit, true);
            }
        }

        internal void RemoveUnit(Agent unit)
        {
            if (_units.Remove(unit))
            {
                _movementOrder.OnUnitJoinOrLeave(this, unit, false);
            }
        }
    }

    public partial class Team
    {
        private readonly List<Agent> _teamAgents = new List<Agent>();

        public Team(Mission mission, BattleSideEnum side, int teamIndex = 0)
        {
            Mission = mission;
            Side = side;
            TeamIndex = teamIndex;
            for (int i = 0; i < (int)FormationClass.NumberOfAllFormations; i++)
            {
                FormationsIncludingEmpty.Add(new Formation(this, (FormationClass)i));
            }

            PlayerOrderController = new OrderController(mission, this);
            DetachmentManager = new DetachmentManager(this);
        }

        public Mission Mission { get; }

        public BattleSideEnum Side { get; }

        public int TeamIndex { get; }

        public List<Formation> FormationsIncludingEmpty { get; } = new List<Formation>();

        public IEnumerable<Formation> Formations => FormationsIncludingEmpty.Where(f => f.CountOfUnits > 0);

        public List<Agent> ActiveAgents => _teamAgents.Where(a => a.IsActive()).ToList();

        public Agent Leader { get; set; }

        public Agent GeneralAgent { get; set; }

        public bool IsPlayerGeneral { get; set; }

        public OrderController PlayerOrderController { get; set; }

        public TeamAIComponent TeamAI { get; set; }

        public DetachmentManager DetachmentManager { get; }

        public List<Team> Enemies { get; } = new List<Team>();

        public List<Team> Allies { get; } = new List<Team>();

        public Formation GetFormation(FormationClass formationClass)
        {
            int index = (int)formationClass;
            return index >= 0 && index < FormationsIncludingEmpty.Count ? FormationsIncludingEmpty[index] : null;
        }

        public bool IsEnemyOf(Team otherTeam)
        {
            if (otherTeam == null || otherTeam == this)
            {
                return false;
            }

            if (Enemies.Contains(otherTeam) || otherTeam.Enemies.Contains(this))
            {
                return true;
            }

            if (Allies.Contains(otherTeam) || otherTeam.Allies.Contains(this))
            {
                return false;
            }

            return !Side.Equals(otherTeam.Side);
        }

        public bool IsFriendOf(Team otherTeam) => otherTeam != null && (otherTeam == this || !IsEnemyOf(otherTeam));

        internal void AddAgent(Agent agent)
        {
            if (!_teamAgents.Contains(agent))
            {
                _teamAgents.Add(agent);
            }
        }

        internal void RemoveAgent(Agent agent) => _teamAgents.Remove(agent);
    }

    public partial class OrderController
    {
        public OrderController(Mission mission, Team team)
        {
            Mission = mission;
            Team = team;
        }

        public Mission Mission { get; }

        public Team Team { get; }

        public Agent Owner { get; set; }

        public List<Formation> SelectedFormations { get; } = new List<Formation>();

        public void ClearSelectedFormations() => SelectedFormations.Clear();

        public void SelectAllFormations(bool uiFeedback = false)
        {
            SelectedFormations.Clear();
            SelectedFormations.AddRange(Team.FormationsIncludingEmpty.Where(f => f.CountOfUnits > 0 && (f.PlayerOwner == null || f.PlayerOwner == Owner)));
        }

        /// <summary>
        /// Only Charge, Retreat, StandYourGround and FollowMe change anything in this stub; every
        /// other order type, such as arrangement, riding or AI-control orders, does nothing,
        /// whereas the game's order controller applies those to the selected formations too.
        /// </summary>
        public void SetOrder(OrderType orderType)
        {
            foreach (Formation formation in SelectedFormations)
            {
                switch (orderType)
                {
                    case OrderType.Charge:
                        formation.SetMovementOrder(MovementOrder.MovementOrderCharge);
                        break;
                    case OrderType.Retreat:
                        formation.SetMovementOrder(MovementOrder.MovementOrderRetreat);
                        break;
                    case OrderType.StandYourGround:
                        formation.SetMovementOrder(MovementOrder.MovementOrderStop);
                        break;
                    case OrderType.FollowMe:
                        formation.SetMovementOrder(MovementOrder.MovementOrderFollow(Owner));
                        break;
                }
            }
        }
    }

    // Agents' scores for detachments; the stand-in's teams use no detachments, so there are none.
    public partial class DetachmentManager
    {
        public DetachmentManager(Team team)
        {
            Team = team;
        }

        public Team Team { get; }

        public void RemoveScoresOfAgentFromDetachments(Agent agent)
        {
        }
    }

    public partial class TeamAIComponent
    {
        private readonly List<TacticComponent> _availableTactics = new List<TacticComponent>();

        public TeamAIComponent(Mission currentMission, Team currentTeam)
        {
            Mission = currentMission;
            Team = currentTeam;
        }

        public Mission Mission { get; }

        public Team Team { get; }

        public TacticComponent CurrentTactic { get; private set; }

        public void AddTacticOption(TacticComponent tacticOption)
        {
            if (tacticOption != null && !_availableTactics.Contains(tacticOption))
            {
                _availableTactics.Add(tacticOption);
            }
        }

        public void ResetTactic(bool keepCurrentTactic = true)
        {
            if (keepCurrentTactic && CurrentTactic != null)
            {
                return;
            }

            TacticComponent best = null;
            float bestWeight = float.MinValue;
            foreach (TacticComponent tactic in _availableTactics)
            {
                float weight = tactic.GetTacticWeight();
                if (weight > bestWeight)
                {
                    best = tactic;
                    bestWeight = weight;
                }
            }

            CurrentTactic = best;
        }

        public void Tick(float dt)
        {
            if (CurrentTactic == null)
            {
                ResetTactic(false);
            }

            CurrentTactic?.TickOccasionally();
        }
    }

    public abstract partial class TacticComponent
    {
        protected TacticComponent(Team team)
        {
            Team = team;
        }

        public Team Team { get; }

        protected internal virtual float GetTacticWeight() => 0f;

        protected internal virtual void TickOccasionally()
        {
        }

        protected void OrderAll(MovementOrder order)
        {
            foreach (Formation formation in Team.FormationsIncludingEmpty)
            {
                if (formation.CountOfUnits > 0 && formation.IsAIControlled)
                {
                    formation.SetMovementOrder(order);
                }
            }
        }
    }

    public partial class TacticCharge : TacticComponent
    {
        public TacticCharge(Team team) : base(team)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override float GetTacticWeight() => Team.ActiveAgents.Count > 0 ? 1f : 0f;

        protected internal override void TickOccasionally() => OrderAll(MovementOrder.MovementOrderCharge);
    }

    public partial class TacticCoordinatedRetreat : TacticComponent
    {
        public TacticCoordinatedRetreat(Team team) : base(team)
        {
            InitialUnitCount = team.ActiveAgents.Count;
        }

        public int InitialUnitCount { get; set; }

        public float RetreatRatio { get; set; } = 0.3f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override float GetTacticWeight()
        {
            if (InitialUnitCount <= 0)
            {
                return 0f;
            }

            float remaining = Team.ActiveAgents.Count / (float)InitialUnitCount;
            return remaining < RetreatRatio ? 10f * (1f - remaining) : 0f;
        }

        protected internal override void TickOccasionally() => OrderAll(MovementOrder.MovementOrderRetreat);
    }

    public partial class TacticBreachWalls : TacticComponent
    {
        public TacticBreachWalls(Team team) : base(team)
        {
            InitialUnitCount = team.ActiveAgents.Count;
        }

        public int InitialUnitCount { get; set; }

        public float RetreatRatio { get; set; } = 0.3f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override float GetTacticWeight() => Team.Mission != null && Team.Mission.IsSiegeBattle ? 2f : 0f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldRetreat()
        {
            return InitialUnitCount > 0 && Team.ActiveAgents.Count < InitialUnitCount * RetreatRatio;
        }

        protected internal override void TickOccasionally()
        {
            OrderAll(ShouldRetreat() ? MovementOrder.MovementOrderRetreat : MovementOrder.MovementOrderCharge);
        }
    }
}
