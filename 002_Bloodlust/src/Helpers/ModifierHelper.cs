/*
 * Builds and upgrades item modifiers for the mod. LevelUp makes sure a modifier is a Bloodlust one
 * with a time-based id, a prefixed name, legendary quality and a price multiplier of 1, creating a
 * new modifier when needed; IncreaseAttribute then sets its damage and speed from a level. Values
 * are written through reflection by property name, and a property that cannot be found is skipped
 * without error.
 */
using System;
using System.Reflection;
using BloodLust.constants;
using TaleWorlds.Core;

namespace BloodLust.helpers
{
    public static class ModifierHelper
    {
        // 升级物品修饰符
        public static ItemModifier LevelUp(ItemModifier itemModifier)
        {
            // A modifier that is not already a Bloodlust one is replaced by a new instance; an
            // existing Bloodlust modifier is changed in place.
            if (itemModifier == null || !itemModifier.StringId.Contains("Bloodlust") || itemModifier.Damage <= 0)
            {
                // A Bloodlust modifier with positive Damage skips this block and is returned
                // unchanged. One with Damage of 0 or less keeps its instance but gets a new id and
                // properties.
                string ticks = DateTime.UtcNow.Ticks.ToString();

                if (itemModifier == null || !itemModifier.StringId.Contains("Bloodlust"))
                {
                    itemModifier = new ItemModifier();
                }

                itemModifier.StringId = "Bloodlust" + ticks;
                SetItemModifierProperties(itemModifier, ConfigTextConstants.ModifierInfo.ToString(), ItemQuality.Legendary, 1f);
            }

            return itemModifier;
        }

        private static void SetItemModifierProperties(ItemModifier itemModifier, string modifierName, ItemQuality itemQuality, float priceMultiplier)
        {
            var type = typeof(ItemModifier);
            // The modifier variable is filled with the ModifierInfo text and ITEMNAME is left
            // unset here, so that text sits in front of the item name.
            SetProperty(type, itemModifier, "Name", new TaleWorlds.Localization.TextObject("{modifier}{ITEMNAME}").SetTextVariable("modifier", new TaleWorlds.Localization.TextObject(modifierName)));
            SetProperty(type, itemModifier, "ItemQuality", itemQuality);
            SetProperty(type, itemModifier, "PriceMultiplier", priceMultiplier);
        }



        // 增加Damage和Speed属性
        public static void IncreaseAttribute(ref ItemModifier itemModifier, int level)
        {
            IncreaseDamage(ref itemModifier, level);
            IncreaseSpeed(ref itemModifier, level);
        }

        // 增加Damage属性
        private static void IncreaseDamage(ref ItemModifier itemModifier, int level)
        {
            var type = typeof(ItemModifier);
            PropertyInfo damageProperty = type.GetProperty("Damage", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (damageProperty != null)
            {
                // Sets Damage to level + 1 rather than adding to it, so level 0 gives 1 and level
                // 4 gives 5.
                int damageValue = level + 1;
                damageProperty.SetValue(itemModifier, damageValue);
            }
        }

        // 增加Speed属性
        private static void IncreaseSpeed(ref ItemModifier itemModifier, int level)
        {
            var type = typeof(ItemModifier);
            PropertyInfo speedProperty = type.GetProperty("Speed", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (speedProperty != null)
            {
                // Speed follows the same rule as Damage: it is set to level + 1, replacing the old
                // value.
                int speedValue = level + 1;
                speedProperty.SetValue(itemModifier, speedValue);
            }
        }

        // 使用反射设置属性
        private static void SetProperty<T>(Type type, object instance, string propertyName, T value)
        {
            // Searches public and non-public instance properties; if none matches, nothing is set
            // and no error is raised.
            PropertyInfo propertyInfo = type.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (propertyInfo != null)
            {
                propertyInfo.SetValue(instance, value);
            }
        }
    }
}
