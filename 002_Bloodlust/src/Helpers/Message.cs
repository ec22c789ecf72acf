using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using BloodLust.constants;
using MCM.Abstractions.Base;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

// 通知メッセージを一元化する。
// 各メソッドは LogTextConstants からテキストを取り、TextVariable を差し込んで出す。

namespace BloodLust.helpers;

/// <summary>
/// Each method takes a TextObject from LogTextConstants, fills in its variables and shows it in a
/// fixed color. Tag names must match the placeholders in those texts.
/// </summary>
public static class Message
{
    /// <summary>
    /// 上に出す通知: 年齢減少
    /// テキストは LogTextConstants.AgeMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void YoungerMessage(Hero hero)
    {
        // Needs BloodLustSettings.Instance to be set. The amount shown is the gender-specific
        // setting, not a measured difference.
        var dayNum = hero.IsFemale
            ? BloodLustSettings.Instance.DecreaseAgeFemale
            : BloodLustSettings.Instance.DecreaseAgeMale;
        var message = LogTextConstants.AgeMessage;
        message.SetTextVariable("heroName", hero.Name);
        message.SetTextVariable("dayNum", dayNum);
        // The age is rounded to 2 decimals, so 31.4567 shows as "31.46".
        message.SetTextVariable("nowAge", System.Math.Round((float)hero.Age, 2).ToString());
        Log.CommonMessage(message, TextColor.Blue);
    }

    /// <summary>
    /// 上に出す通知: 体力限界突破
    /// テキストは LogTextConstants.HealthLimitMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    /// <param name="amount">変化量</param>
    public static void HealthLimitMessage(Hero hero, int amount = 1)
    {
        var message = LogTextConstants.HealthLimitMessage;
        message.SetTextVariable("heroName", hero.Name);
        // Shows the new maximum after the change. amount is the step size and defaults to 1.
        message.SetTextVariable("heroMaxHitPoints", hero.MaxHitPoints);
        message.SetTextVariable("amount", amount);
        Log.CommonMessage(message, TextColor.Red);
    }

    /// <summary>
    /// 上に出す通知: 金貨獲得
    /// テキストは LogTextConstants.GoldMessage から取る。
    /// </summary>
    /// <param name="hero">報酬を受けた英雄</param>
    public static void GoldMessage(Hero hero)
    {
        var message = LogTextConstants.GoldMessage;
        message.SetTextVariable("heroName", hero.Name);
        // Shows the configured IncreaseGold value rather than the hero's gold balance.
        message.SetTextVariable("IncreaseGold", BloodLustSettings.Instance.IncreaseGold);
        Log.CommonMessage(message, TextColor.Gold);
    }

    /// <summary>
    /// 上に出す通知: 技能値増加
    /// テキストは LogTextConstants.AttributeMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    /// <param name="amount">増加量</param>
    public static void AttributeMessage(Hero hero, int amount)
    {
        var message = LogTextConstants.AttributeMessage;
        message.SetTextVariable("heroName", hero.Name);
        message.SetTextVariable("amount", amount);
        Log.CommonMessage(message, TextColor.Emerald);
    }

    /// <summary>
    /// 上に出す通知: フォーカス
    /// テキストは LogTextConstants.FocusMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void FocusMessage(Hero hero)
    {
        var message = LogTextConstants.FocusMessage;
        message.SetTextVariable("heroName", hero.Name);
        Log.CommonMessage(message, TextColor.Purple);
    }

    /// <summary>
    /// 上に出す通知: 弓上限到達
    /// テキストは LogTextConstants.ArrowLimitMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void ArrowLimitMessage(Hero hero)
    {
        var message = LogTextConstants.ArrowLimitMessage;
        message.SetTextVariable("heroName", hero.Name);
        Log.CommonMessage(message, TextColor.Brown);
    }

    /// <summary>
    /// 上に出す通知: 弩上限到達
    /// テキストは LogTextConstants.CrossBowLimitMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void CrossBowLimitMessage(Hero hero)
    {
        var message = LogTextConstants.CrossBowLimitMessage;
        message.SetTextVariable("heroName", hero.Name);
        Log.CommonMessage(message, TextColor.Orange);
    }

    /// <summary>
    /// 上に出す通知: 投槍上限到達
    /// テキストは LogTextConstants.ThrowingLimitMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void ThrowingLimitMessage(Hero hero)
    {
        var message = LogTextConstants.ThrowingLimitMessage;
        message.SetTextVariable("heroName", hero.Name);
        Log.CommonMessage(message, TextColor.Magenta);
    }

    /// <summary>
    /// 上に出す通知: 騎乗動物の体力上限到達
    /// テキストは LogTextConstants.MountHealthLimitMessage から取る。
    /// </summary>
    /// <param name="agent">対象の騎乗動物</param>
    public static void MountHealthLimitMessage(Agent agent)
    {
        // A mount with no rider is skipped without a message, because the text names the rider.
        if (agent.RiderAgent == null) return;
        var message = LogTextConstants.MountHealthLimitMessage;
        message.SetTextVariable("heroName", agent.RiderAgent.Name);
        // The trailing 2 is the number of decimal digits shown for the health limit.
        message.SetTextVariable("heroMaxHitPoints", agent.HealthLimit, 2);
        Log.CommonMessage(message, TextColor.Orange);
    }

    /// <summary>
    /// 上に出す通知: 影響力獲得
    /// テキストは LogTextConstants.InfluenceMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void InfluenceMessage(Hero hero)
    {
        var message = LogTextConstants.InfluenceMessage;
        // Needs hero.Clan to be non-null.
        message.SetTextVariable("clanName", hero.Clan.Name);
        // Shows the clan's total influence after the gain, to 2 decimals, not the amount gained.
        message.SetTextVariable("influence", hero.Clan.Influence, 2);
        Log.CommonMessage(message, TextColor.Coral);
    }

    /// <summary>
    /// 上に出す通知: 名声獲得
    /// テキストは LogTextConstants.RenownMessage から取る。
    /// </summary>
    /// <param name="hero">対象英雄</param>
    public static void RenownMessage(Hero hero)
    {
        var message = LogTextConstants.RenownMessage;
        message.SetTextVariable("clanName", hero.Clan.Name);
        // Shows the clan's total renown after the gain, to 2 decimals.
        message.SetTextVariable("renown", hero.Clan.Renown, 2);
        Log.CommonMessage(message, TextColor.Emerald);
    }

    /// <summary>
    /// 上に出す通知: バトル装備アップグレード
    /// テキストは LogTextConstants.EquipmentUpgradeMessage から取る。
    /// </summary>
    /// <param name="hero">該当英雄</param>
    /// <param name="index">装備インデックス</param>
    /// <param name="level">アップグレード後の階級番号</param>
    public static void ShowBattleEquipmentUpgradeMessage(Hero hero, int index, int level)
    {
        var message = LogTextConstants.EquipmentUpgradeMessage;
        // This text uses snake_case tags (hero_name, equipment_name), unlike the other messages.
        message.SetTextVariable("hero_name", hero.Name);
        // index must be a valid battle equipment slot. The name shown includes the item's
        // modifier.
        message.SetTextVariable("equipment_name", hero.BattleEquipment[index].GetModifiedItemName());
        message.SetTextVariable("level", level);
        Log.CommonMessage(message, TextColor.Green);
    }
}
