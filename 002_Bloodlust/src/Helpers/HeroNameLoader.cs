/*
 * Reads every XML file in the module's ModuleData/Promotion folder into HeroName records, then
 * splits them by IsFemale into a female list and a male list. The constructor runs LoadAllXml and
 * then ClassifyHeroes; classification has to come second because it only walks what loading put in
 * _heroes. Each file's parse or access error is reported and that file is skipped. Any other
 * exception stops construction and is shown in red. The two Deduplicate properties build a fresh
 * filtered list on every read, dropping names already held by CommonBehavior.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BloodLust.behaviors;
using TaleWorlds.ModuleManager;

namespace BloodLust.helpers;

public class HeroNameLoader
{
    /// <summary>
    /// Holds every parsed entry in load order; the two gender lists below hold these same
    /// instances.
    /// </summary>
    private readonly List<HeroName> _heroes = [];
    private readonly List<HeroName> _femaleHeroes = [];
    private readonly List<HeroName> _maleHeroes = [];

    /// <summary>分類済み男性 advisor/notable の重複排除済みリスト</summary>
    public List<HeroName> DeduplicateMaleHeroes =>
        _maleHeroes.Where(hero => !CommonBehavior.MaleHeroNameList.Contains(hero.Name)).ToList();

    /// <summary>分類済み女性 advisor/notable の重複排除済みリスト</summary>
    public List<HeroName> DeduplicateFeMaleHeroes =>
        _femaleHeroes.Where(hero => !CommonBehavior.FeMaleHeroNameList.Contains(hero.Name)).ToList();

    private static readonly string PromotionPath = Path.Combine(
        ModuleHelper.GetModuleFullPath("Bloodlust"),
        "ModuleData", "Promotion");

    public HeroNameLoader()
    {
        // If the Promotion folder is missing, Directory.GetFiles throws, nothing is loaded, and
        // all lists stay empty.
        try
        {
            LoadAllXml();
            ClassifyHeroes();
        }
        catch (Exception e)
        {
            Log.CommonMessage(e.Message, TextColor.Red);
        }
    }

    private void LoadAllXml()
    {
        var files = Directory.GetFiles(PromotionPath, "*.xml");
        foreach (var file in files)
        {
            LoadFromXml(file);
        }
    }

    private void LoadFromXml(string xmlPath)
    {
        var root = new XmlDocument();
        XmlNodeList? heroNodes;
        try
        {
            using var fileStream = File.OpenRead(xmlPath);
            root.Load(fileStream);
        }
        catch (Exception e) when (e is XmlException or IOException or UnauthorizedAccessException)
        {
            Log.ErrorMessage($"Error loading XML:{xmlPath} " + e.Message);
            return;
        }

        // The root element must be Heroes; any other root gives an empty node list, so the file
        // adds nothing.
        heroNodes = root.SelectNodes("/Heroes/Hero");
        if (heroNodes == null) return;

        foreach (XmlNode heroNode in heroNodes)
        {
            var hero = new HeroName();

            var nameNode = heroNode.SelectSingleNode("Name");
            if (nameNode != null) hero.Name = nameNode.InnerText;

            var isFemaleNode = heroNode.SelectSingleNode("IsFemale");
            // A missing or unparsable value leaves IsFemale false, so the entry counts as male.
            if (isFemaleNode != null && bool.TryParse(isFemaleNode.InnerText, out var isFemale))
                hero.IsFemale = isFemale;

            var ageNode = heroNode.SelectSingleNode("Age");
            // A missing or non-numeric Age, e.g. "abc", falls back to 25.
            if (ageNode != null && int.TryParse(ageNode.InnerText, out var age))
                hero.Age = age;
            else
                hero.Age = 25;


            var descriptionNode = heroNode.SelectSingleNode("Description");
            if (descriptionNode != null)
                hero.Description = descriptionNode.InnerText;
            else
                hero.Description = "";

            // 複数 Title 対応: <Titles> 配下の <Title> を全部拾う
            // 互換: 旧形式 <Title> 単一があれば Titles[0] に入れる
            var titleNodes = heroNode.SelectNodes("Titles/Title");
            var titles = new List<string>();
            if (titleNodes != null)
            {
                titles.AddRange(titleNodes.Cast<XmlNode>().Select(titleNode => titleNode.InnerText));
            }

            var legacyTitleNode = heroNode.SelectSingleNode("Title");
            // The single legacy Title is used only when Titles/Title gave nothing, so an empty
            // Titles element still falls back to it.
            if (titles.Count == 0 && legacyTitleNode != null)
            {
                titles.Add(legacyTitleNode.InnerText);
            }

            hero.Titles = titles;
            _heroes.Add(hero);
        }
    }

    private void ClassifyHeroes()
    {
        foreach (var hero in _heroes)
        {
            if (hero.IsFemale)
            {
                _femaleHeroes.Add(hero);
            }
            else
            {
                _maleHeroes.Add(hero);
            }
        }
    }
}
