/*
 * Checks the Bloodlust statistics panel that the module adds to a hero's encyclopedia page. Each
 * test starts a campaign, seeds the hero's record in CommonBehavior.BloodLustData, and switches
 * settings so only the rows under test appear. It then reads the shown texts by walking the
 * extended movie's XML and resolving each "@Name" binding against the page's view model. Expected
 * lists give the rows in order, heading first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Bannerlord.UIExtenderEx;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using Xunit;

namespace Bloodlust.Tests
{
    public class HeroPanelTests
    {
        [Fact]
        public void HeroPanel_HeroPageShowsTitleKillAndBonusRows_AndRefreshDoesNotStackThem()
        {
            ModuleLauncher.StartCampaign();
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(killAmount: 250, arrowKillAmount: 30);
            Helper.ApplicableHeroes.SelectedIndex = 0;
            BloodLustSettings settings = BloodLustSettings.Instance;
            settings.EnableHealthIncrease = true;
            settings.IncreaseHealthLimitNeedKill = 100;
            settings.IncreaseHealthLimitAmount = 5;
            settings.EnableAttributeIncrease = settings.EnableRangedWeaponIncrease = settings.EnableSpeedIncrease = false;
            settings.EnableMountIncrease = settings.EnableTroop = settings.EnableInventoryIncrease = settings.EnablePartyStatus = false;
            // With ShootingAmountNeedKill at 0, the expected list holds no ranged bonus row.
            settings.ShootingAmountNeedKill = 0;

            var page = new HeroPage(Hero.MainHero);
            // Refreshing before reading checks that a refresh rebuilds the rows rather than adding
            // a second set.
            page.ViewModel.RefreshValues();

            // Health Bonus: 250 kills give 2 whole steps of 100, and 2 × 5 = +10. Bow Kills shows
            // arrowKillAmount.
            Assert.Equal(new[] { "Bloodlust Statistics", "Total Kills: 250", "Bow Kills: 30", "Health Bonus: +10" }, page.Shown());
        }

        // The battle takes the mount bonuses from mount kills, so the panel does too.
        [Fact]
        public void HeroPanel_MountRowsFollowMountKills()
        {
            ModuleLauncher.StartCampaign();
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(killAmount: 250, mountKillAmount: 20);
            Helper.ApplicableHeroes.SelectedIndex = 0;
            BloodLustSettings settings = BloodLustSettings.Instance;
            settings.EnableHealthIncrease = settings.EnableAttributeIncrease = settings.EnableRangedWeaponIncrease = false;
            settings.EnableTroop = settings.EnableInventoryIncrease = settings.EnablePartyStatus = false;
            settings.EnableSpeedIncrease = settings.EnableMountIncrease = true;
            (settings.WalkSpeedIncreaseNeedKill, settings.SwingSpeedIncreaseNeedKill, settings.ThrustSpeedIncreaseNeedKill) = (0, 0, 0);
            (settings.MountSpeedIncreaseNeedKill, settings.MountHealthLimitNeedKill, settings.MountChargeDamageNeedKill) = (10, 10, 10);
            (settings.MountChargeDamageLimit, settings.ShootingAmountNeedKill) = (0, 0);

            // Each mount row counts 20 mount kills in steps of 10, giving 2. Steps of 10 over the
            // 250 total kills would give 25, so the value 2 shows the rows follow mount kills.
            Assert.Equal(new[] { "Bloodlust Statistics", "Total Kills: 250", "Charge Kills: 20", "Riding Speed Bonus: 2", "Mount Health Bonus: 2", "Charge Damage Bonus: +2" },
                new HeroPage(Hero.MainHero).Shown());
        }

        [Fact]
        public void HeroPanel_HeroWithoutRecordShowsTheNoDataRow()
        {
            ModuleLauncher.StartCampaign();
            // BloodLustData is static, so a record left by another test is removed first.
            CommonBehavior.BloodLustData.Remove("hero_unrecorded");

            var page = new HeroPage(new Hero("hero_unrecorded"));

            // With no record, only the heading and the no-data row are expected.
            Assert.Equal(new[] { "Bloodlust Statistics", "Battle Record: No data" }, page.Shown());
        }

        // A hero's encyclopedia page as the host opens it (its movie extended by the module's prefab extensions).
        private sealed class HeroPage
        {
            private readonly GauntletMovieIdentifier _movie;

            public HeroPage(Hero hero)
            {
                _movie = EncyclopediaManager.GoToHeroPage(hero);
            }

            public ViewModel ViewModel => _movie.DataSource;

            // The bound texts beside the page's InfoContainer (the panel is appended after it); a list
            // row's texts are joined by a space.
            public List<string> Shown()
            {
                // Takes InfoContainer's parent, so its siblings, including the appended panel, are
                // walked in document order.
                XmlNode info = UIExtender.GetMovieDocument(_movie).SelectSingleNode("descendant::Widget[@Id='InfoContainer']/..");
                // A binding the view model cannot resolve contributes a null entry instead of
                // throwing.
                return Texts(info, name => UIExtender.TryGetDataSourceValue(ViewModel, name, out object value) ? value : null);
            }

            private static List<string> Texts(XmlNode node, Func<string, object> value)
            {
                var texts = new List<string>();
                foreach (XmlElement element in node.ChildNodes.OfType<XmlElement>())
                {
                    string text = element.GetAttribute("Text");
                    if (text.StartsWith("@"))
                    {
                        texts.Add(value(text.Substring(1))?.ToString());
                    }

                    string scope = element.GetAttribute("DataSource");
                    if (scope.StartsWith("{") && element["ItemTemplate"] is XmlElement template)
                    {
                        foreach (object item in (IEnumerable)value(scope.Trim('{', '}')))
                        {
                            texts.Add(string.Join(" ", Texts(template, name => item.GetType().GetProperty(name)?.GetValue(item))));
                        }
                    }
                    else
                    {
                        texts.AddRange(Texts(element, value));
                    }
                }

                return texts;
            }
        }
    }
}
