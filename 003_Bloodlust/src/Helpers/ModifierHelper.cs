using System.Reflection;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace BloodLust.helpers
{
    using constants;
    using System;

    /// <summary>
    /// Provides methods for managing and modifying item enhancement properties.
    /// </summary>
    public static class ModifierHelper
    {
        /// <summary>
        /// Checks the enhancement properties of an ItemModifier instance and assigns a new unique id if necessary.
        /// </summary>
        /// <param name="itemModifier">The instance to be checked.</param>
        public static ItemModifier LevelUp(ItemModifier itemModifier)
        {
            // An existing modifier is kept as is only when its id contains "Bloodlust" and it has
            // positive damage. Otherwise it is given a new id. A modifier that is not already a
            // Bloodlust one is replaced by a new instance, so others sharing it stay unchanged.
            if (!(itemModifier?.StringId?.Contains("Bloodlust") == true && itemModifier.Damage > 0))
            {
                // The UTC tick count is what makes each generated id different.
                string uniqueId = DateTime.UtcNow.Ticks.ToString();
                if (itemModifier?.StringId?.Contains("Bloodlust") != true)
                    itemModifier = new ItemModifier();
                itemModifier.StringId = "Bloodlust" + uniqueId;
                // Every mod modifier is marked Legendary and keeps a price multiplier of 1.0.
                SetItemModifierProperties(itemModifier, ConfigTextConstants.ModifierInfo.ToString(), ItemQuality.Legendary, 1.0f);
            }
            return itemModifier;
        }

        /// <summary>
        /// Sets the properties of an ItemModifier instance.
        /// </summary>
        /// <param name="itemModifier">The instance to be modified.</param>
        /// <param name="modifierName">The name of the modifier.</param>
        /// <param name="itemQuality">The item quality level.</param>
        /// <param name="priceMultiplier">The price multiplier.</param>
        private static void SetItemModifierProperties(ItemModifier itemModifier, string modifierName, ItemQuality itemQuality, float priceMultiplier)
        {
            var type = typeof(ItemModifier);

            // The setters are reached through reflection, including non-public ones. The modifier
            // text is placed in front of the item name.
            SetProperty<TextObject>(type, itemModifier, "Name", new TextObject("{modifier}{ITEMNAME}").SetTextVariable("modifier", new TextObject(modifierName)));
            SetProperty<ItemQuality>(type, itemModifier, "ItemQuality", itemQuality);
            SetProperty<float>(type, itemModifier, "PriceMultiplier", priceMultiplier);
        }

        /// <summary>
        /// Increases the attributes of an ItemModifier instance based on the specified level.
        /// </summary>
        /// <param name="itemModifier">The instance to be modified.</param>
        /// <param name="level">The level to apply.</param>
        public static void IncreaseAttribute(ref ItemModifier itemModifier, int level)
        {
            // Damage and speed are set from the same level value.
            IncreaseDamage(ref itemModifier, level);
            IncreaseSpeed(ref itemModifier, level);
        }

        /// <summary>
        /// Increases the damage property based on the specified level.
        /// </summary>
        /// <param name="itemModifier">The instance to be modified.</param>
        /// <param name="level">The level to apply.</param>
        private static void IncreaseDamage(ref ItemModifier itemModifier, int level)
        {
            var type = typeof(ItemModifier);
            var propertyInfo = type.GetProperty("Damage", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (propertyInfo != null)
            {
                // This sets an absolute value, not an increase: level 0 gives 1. That keeps Damage
                // above 0, so LevelUp will keep the modifier afterwards.
                int calcValue = level + 1;
                propertyInfo.SetValue(itemModifier, calcValue);
            }
        }

        /// <summary>
        /// Increases the speed property based on the specified level.
        /// </summary>
        /// <param name="itemModifier">The instance to be modified.</param>
        /// <param name="level">The level to apply.</param>
        private static void IncreaseSpeed(ref ItemModifier itemModifier, int level)
        {
            var type = typeof(ItemModifier);
            var propertyInfo = type.GetProperty("Speed", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (propertyInfo != null)
            {
                // Like damage, speed is set to level + 1, replacing any earlier value.
                int calcValue = level + 1;
                propertyInfo.SetValue(itemModifier, calcValue);
            }
        }

        /// <summary>
        /// Sets the value of a property for a given object instance.
        /// </summary>
        /// <typeparam name="T">The type of the property value.</typeparam>
        /// <param name="type">The type of the object.</param>
        /// <param name="instance">The object instance to be modified.</param>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="value">The value to set to the property.</param>
        private static void SetProperty<T>(Type type, object instance, string propertyName, T value)
        {
            var propertyInfo = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // A property that cannot be found is skipped without an error.
            if (propertyInfo != null)
            {
                propertyInfo.SetValue(instance, value);
            }
        }
    }
}
