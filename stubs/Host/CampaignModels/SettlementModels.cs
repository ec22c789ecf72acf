// Stand-in for the game host's API (TaleWorlds.CampaignSystem.GameComponents): written from the mod's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    // Plain defaults of the daily settlement changes: a small base gain, and a loss while the settlement is under siege.
    internal static class SettlementModelText
    {
        public static TextObject Base => new TextObject("Base");

        public static TextObject Siege => new TextObject("Under siege");

        public static bool IsUnderSiege(Town town)
        {
            return town?.Settlement != null && town.Settlement.IsUnderSiege;
        }
    }

    public partial class DefaultSettlementSecurityModel : GameModel
    {
        public virtual ExplainedNumber CalculateSecurityChange(Town town, bool includeDescriptions = false)
        {
            // These stub models use fixed values, and only a siege changes them; the game's models
            // draw on many more factors, such as buildings, governors and policies.
            var result = new ExplainedNumber(1f, includeDescriptions, SettlementModelText.Base);
            if (SettlementModelText.IsUnderSiege(town))
            {
                result.Add(-3f, SettlementModelText.Siege);
            }

            return result;
        }
    }

    public partial class DefaultSettlementProsperityModel : GameModel
    {
        public virtual ExplainedNumber CalculateProsperityChange(Town fortification, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(1f, includeDescriptions, SettlementModelText.Base);
            if (SettlementModelText.IsUnderSiege(fortification))
            {
                result.Add(-2f, SettlementModelText.Siege);
            }

            return result;
        }
    }

    public partial class DefaultSettlementFoodModel : GameModel
    {
        public virtual ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(2f, includeDescriptions, SettlementModelText.Base);
            if (includeMarketStocks)
            {
                result.Add(1f, new TextObject("Market"));
            }

            if (SettlementModelText.IsUnderSiege(town))
            {
                result.Add(-4f, SettlementModelText.Siege);
            }

            return result;
        }
    }

    public partial class DefaultSettlementGarrisonModel : GameModel
    {
        public virtual ExplainedNumber CalculateBaseGarrisonChange(Settlement settlement, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(0f, includeDescriptions);
            if (settlement != null && settlement.IsTown && !settlement.IsUnderSiege)
            {
                result.Add(1f, new TextObject("Recruits"));
            }

            return result;
        }
    }

    public partial class DefaultSettlementLoyaltyModel : GameModel
    {
        public virtual ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(1f, includeDescriptions, SettlementModelText.Base);
            if (SettlementModelText.IsUnderSiege(town))
            {
                result.Add(-1f, SettlementModelText.Siege);
            }

            return result;
        }
    }

    public partial class DefaultSettlementMilitiaModel : GameModel
    {
        public virtual ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            float baseChange = settlement != null && settlement.IsTown ? 1f : 0.5f;
            var result = new ExplainedNumber(baseChange, includeDescriptions, SettlementModelText.Base);
            if (settlement != null && settlement.IsUnderSiege)
            {
                result.Add(-baseChange, SettlementModelText.Siege);
            }

            return result;
        }
    }
}
