/*
 * Builds one localized notice per game event: a hero growing younger, a raised health cap, gold,
 * attributes, focus, ammunition caps, mount health, clan influence and renown, and equipment
 * upgrades. Each method fills placeholders on a TextObject from LogTextConstants and passes it to
 * Log with its own color, so each placeholder name here must match the one in its template text.
 */
using BloodLust.constants;
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.helpers
{
	public static class Message
	{
		public static void YoungerMessage(Hero hero)
		{
			// The number shown is the configured age decrease for the hero's gender, not a value
			// passed in by the caller.
			int num = hero.IsFemale ? BloodLustSettings.Instance.DecreaseAgeFemale : BloodLustSettings.Instance.DecreaseAgeMale;
			TextObject ageMessage = LogTextConstants.AgeMessage;
			ageMessage.SetTextVariable("heroName", hero.Name);
			ageMessage.SetTextVariable("dayNum", num);
			// Age is rounded to two decimals before it is printed, so 31.456 shows as 31.46.
			ageMessage.SetTextVariable("nowAge", Math.Round(hero.Age, 2).ToString());
			Log.CommonMessage(ageMessage, TextColor.Blue);
		}

		/// <summary>
		/// Shows the hero's current MaxHitPoints with amount, which is 1 unless the caller passes
		/// another value.
		/// </summary>
		public static void HealthLimitMessage(Hero hero, int amount = 1)
		{
			TextObject healthLimitMessage = LogTextConstants.HealthLimitMessage;
			healthLimitMessage.SetTextVariable("heroName", hero.Name);
			healthLimitMessage.SetTextVariable("heroMaxHitPoints", hero.MaxHitPoints);
			healthLimitMessage.SetTextVariable("amount", amount);
			Log.CommonMessage(healthLimitMessage, TextColor.Red);
		}

		public static void GoldMessage(Hero hero)
		{
			TextObject goldMessage = LogTextConstants.GoldMessage;
			goldMessage.SetTextVariable("heroName", hero.Name);
			// Reports the IncreaseGold setting, not the hero's gold total.
			goldMessage.SetTextVariable("IncreaseGold", BloodLustSettings.Instance.IncreaseGold);
			Log.CommonMessage(goldMessage, TextColor.Gold);
		}

		public static void AttributeMessage(Hero hero, int amount)
		{
			TextObject attributeMessage = LogTextConstants.AttributeMessage;
			attributeMessage.SetTextVariable("heroName", hero.Name);
			attributeMessage.SetTextVariable("amount", amount);
			Log.CommonMessage(attributeMessage, TextColor.Emerald);
		}

		public static void FocusMessage(Hero hero)
		{
			TextObject focusMessage = LogTextConstants.FocusMessage;
			focusMessage.SetTextVariable("heroName", hero.Name);
			Log.CommonMessage(focusMessage, TextColor.Purple);
		}

		public static void ArrowLimitMessage(Hero hero)
		{
			TextObject arrowLimitMessage = LogTextConstants.ArrowLimitMessage;
			arrowLimitMessage.SetTextVariable("heroName", hero.Name);
			Log.CommonMessage(arrowLimitMessage, TextColor.Brown);
		}

		public static void CrossBowLimitMessage(Hero hero)
		{
			TextObject crossBowLimitMessage = LogTextConstants.CrossBowLimitMessage;
			crossBowLimitMessage.SetTextVariable("heroName", hero.Name);
			Log.CommonMessage(crossBowLimitMessage, TextColor.Orange);
		}


		public static void ThrowingLimitMessage(Hero hero)
		{
			TextObject throwingLimitMessage = LogTextConstants.ThrowingLimitMessage;
			throwingLimitMessage.SetTextVariable("heroName", hero.Name);
			Log.CommonMessage(throwingLimitMessage, TextColor.Magenta);
		}

		public static void MountHealthLimitMessage(Agent agent)
		{
			// Here agent is the mount, and the message carries the rider's name, so nothing is
			// printed when there is no rider.
			if (agent.RiderAgent == null) return;
			TextObject mountHealthLimitMessage = LogTextConstants.MountHealthLimitMessage;
			mountHealthLimitMessage.SetTextVariable("heroName", agent.RiderAgent.Name);
			mountHealthLimitMessage.SetTextVariable("heroMaxHitPoints", agent.HealthLimit, 2);
			Log.CommonMessage(mountHealthLimitMessage, TextColor.Orange);
		}

		public static void InfluenceMessage(Hero hero)
		{
			TextObject influenceMessage = LogTextConstants.InfluenceMessage;
			// Needs hero.Clan to be set, and shows the clan's current influence total rather than
			// the amount gained.
			influenceMessage.SetTextVariable("clanName", hero.Clan.Name);
			influenceMessage.SetTextVariable("influence", hero.Clan.Influence, 2);
			Log.CommonMessage(influenceMessage, TextColor.Coral);
		}

		public static void RenownMessage(Hero hero)
		{
			TextObject renownMessage = LogTextConstants.RenownMessage;
			// Like influence, this shows the clan's renown total and needs hero.Clan to be set.
			renownMessage.SetTextVariable("clanName", hero.Clan.Name);
			renownMessage.SetTextVariable("renown", hero.Clan.Renown, 2);
			Log.CommonMessage(renownMessage, TextColor.Emerald);
		}

		public static void ShowBattleEquipmentUpgradeMessage(Hero hero, int index, int level)
		{
			TextObject equipmentUpgradeMessage = LogTextConstants.EquipmentUpgradeMessage;
			// This template uses the hero_name and equipment_name keys, unlike the heroName key
			// used elsewhere. index must be a valid BattleEquipment slot, and the item name comes
			// from GetModifiedItemName on that slot.
			equipmentUpgradeMessage.SetTextVariable("hero_name", hero.Name);
			equipmentUpgradeMessage.SetTextVariable("equipment_name", hero.BattleEquipment[index].GetModifiedItemName());
			equipmentUpgradeMessage.SetTextVariable("level", level);
			Log.CommonMessage(equipmentUpgradeMessage, TextColor.Green);
		}
	}
}
