// Stand-in for the game host's API (TaleWorlds.Core.ViewModelCollection.*, TaleWorlds.CampaignSystem.ViewModelCollection.*): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.Core.ViewModelCollection.Information
{
    // A tooltip text.
    public partial class HintViewModel : ViewModel
    {
        public HintViewModel(TextObject hintText, string uniqueName = null)
        {
            HintText = hintText;
        }

        [DataSourceProperty]
        public TextObject HintText { get; set; }

        // The host shows the hint as a tooltip while the pointer is over the bound widget; the
        // stand-in draws nothing.
        public void ExecuteBeginHint()
        {
        }

        public void ExecuteEndHint()
        {
        }
    }
}

namespace TaleWorlds.Core.ViewModelCollection.ImageIdentifiers
{
    // A picture of a character in the interface.
    public partial class CharacterImageIdentifierVM : ViewModel
    {
        public CharacterImageIdentifierVM(CharacterCode characterCode)
        {
            CharacterCode = characterCode;
            Id = characterCode?.Code;
        }

        public CharacterCode CharacterCode { get; }

        [DataSourceProperty]
        public string Id { get; set; }
    }
}

namespace TaleWorlds.Core.ViewModelCollection.Generic
{
    // A "label: value" row.
    public partial class StringPairItemVM : ViewModel
    {
        public StringPairItemVM(string definition, string value)
        {
            Definition = definition;
            Value = value;
        }

        [DataSourceProperty]
        public string Definition { get; set; }

        [DataSourceProperty]
        public string Value { get; set; }
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public static partial class CampaignUIHelper
    {
        // One (icon name, description) pair for each flag of the weapon and of its usage set:
        // weapon flags as "WeaponFlagIcons\<flag_name>", usage-set flags as "WeaponFlagIcons\can_<flag>".
        public static List<Tuple<string, TextObject>> GetFlagDetailsForWeapon(WeaponComponentData weapon, ItemObject.ItemUsageSetFlags itemUsageFlags, CharacterObject character = null)
        {
            var details = new List<Tuple<string, TextObject>>();
            if (weapon == null)
            {
                return details;
            }

            foreach (WeaponFlags flag in Enum.GetValues(typeof(WeaponFlags)))
            {
                if (flag != WeaponFlags.None && (weapon.WeaponFlags & flag) == flag)
                {
                    details.Add(Tuple.Create("WeaponFlagIcons\\" + SnakeCase(flag.ToString()), new TextObject(flag.ToString())));
                }
            }

            foreach (ItemObject.ItemUsageSetFlags flag in Enum.GetValues(typeof(ItemObject.ItemUsageSetFlags)))
            {
                if (flag != ItemObject.ItemUsageSetFlags.None && (itemUsageFlags & flag) == flag)
                {
                    details.Add(Tuple.Create("WeaponFlagIcons\\can_" + SnakeCase(flag.ToString()), new TextObject(flag.ToString())));
                }
            }

            return details;
        }

        private static string SnakeCase(string name)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0)
                {
                    builder.Append('_');
                }
                builder.Append(char.ToLowerInvariant(name[i]));
            }
            return builder.ToString();
        }
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Input
{
    // A key prompt in the interface.
    public partial class InputKeyItemVM : ViewModel
    {
        public HotKey HotKey { get; private set; }

        public bool IsConsoleOnly { get; private set; }

        [DataSourceProperty]
        public string KeyID { get; set; }

        public static InputKeyItemVM CreateFromHotKey(HotKey hotKey, bool isConsoleOnly) =>
            new InputKeyItemVM { HotKey = hotKey, IsConsoleOnly = isConsoleOnly, KeyID = hotKey?.Key.ToString() };
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages
{
    // The encyclopedia page of a hero.
    public partial class EncyclopediaHeroPageVM : ViewModel
    {
        public EncyclopediaHeroPageVM(object obj)
        {
            Obj = obj;
        }

        // The page's object: the hero.
        public object Obj { get; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshValues()
        {
            base.RefreshValues();
        }
    }

    // Opens the encyclopedia's pages.
    public static partial class EncyclopediaManager
    {
        // A hero's page, as the host opens it: the page's view model, refreshed, shown as the
        // EncyclopediaHeroPage movie on a new layer of the top screen.
        public static GauntletMovieIdentifier GoToHeroPage(Hero hero)
        {
            var page = new EncyclopediaHeroPageVM(hero);
            page.RefreshValues();
            var layer = new GauntletLayer("EncyclopediaHeroPage", 0);
            ScreenManager.TopScreen.AddLayer(layer);
            return layer.LoadMovie("EncyclopediaHeroPage", page);
        }
    }
}
