/*
 * Reads hero name entries from the XML files in the module's Promotion folder, splits them by
 * gender, and offers male and female lists that leave out names CommonBehavior already holds. The
 * constructor drives it all: LoadAllXml calls LoadFromXml once per file, and each file appends to
 * the shared _heroes list. ClassifyHeroes then copies every entry into one gendered list, so it
 * must run after loading.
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
    /// Computed once, when the class is first used; the folder name is appended straight to the
    /// module path with no separator added.
    /// </summary>
    private static readonly string PromotionPath =
        ModuleHelper.GetModuleFullPath("Bloodlust") + "ModuleData/Promotion/";

    private readonly List<HeroName> _femaleHeroes = [];
    private readonly List<HeroName> _heroes = [];
    private readonly List<HeroName> _maleHeroes = [];

    /// <summary>
    /// Rebuilt as a new list on each read, so it reflects the CommonBehavior list as it is at that
    /// moment.
    /// </summary>
    public List<HeroName> DeduplicateMaleHeroes =>
        _maleHeroes.Where(hero => !CommonBehavior.MaleHeroNameList.Contains(hero.Name)).ToList();

    public List<HeroName> DeduplicateFeMaleHeroes =>
        _femaleHeroes.Where(hero => !CommonBehavior.FeMaleHeroNameList.Contains(hero.Name)).ToList();

    public HeroNameLoader()
    {
        try
        {
            LoadAllXml();
            ClassifyHeroes();
        }
        catch (Exception ex)
        {
            // If LoadAllXml throws, for example when the folder does not exist, ClassifyHeroes is
            // skipped and both gendered lists stay empty.
            Log.CommonMessage(ex.Message, TextColor.Red);
        }
    }

    private void LoadAllXml()
    {
        var files = Directory.GetFiles(PromotionPath, "*.xml");

        foreach (var filePath in files) LoadFromXml(filePath);
    }

    private void LoadFromXml(string xmlPath)
    {
        var xmlDocument = new XmlDocument();
        try
        {
            xmlDocument.Load(xmlPath);
        }
        catch (XmlException ex)
        {
            // Only malformed XML is caught here, and it skips just this file; other load errors
            // reach the constructor and stop the remaining files.
            Log.ErrorMessage("Error loading XML:" + xmlPath + " " + ex.Message);
            return;
        }

        // The root element must be Heroes, or the file adds no entries.
        var heroNodes = xmlDocument.SelectNodes("/Heroes/Hero");
        if (heroNodes == null) return;

        foreach (XmlNode heroNode in heroNodes)
        {
            var hero = new HeroName();

            var nameNode = heroNode.SelectSingleNode("Name");
            if (nameNode != null) hero.Name = nameNode.InnerText;

            var isFemaleNode = heroNode.SelectSingleNode("IsFemale");
            // Any text other than true or false, in any letter case, leaves IsFemale false, so the
            // hero is counted as male.
            if (isFemaleNode != null && bool.TryParse(isFemaleNode.InnerText, out var isFemale))
                hero.IsFemale = isFemale;

            var ageNode = heroNode.SelectSingleNode("Age");
            // A missing or non-numeric Age, such as "old", falls back to 25.
            if (ageNode != null && int.TryParse(ageNode.InnerText, out var age))
                hero.Age = age;
            else
                hero.Age = 25;

            var descriptionNode = heroNode.SelectSingleNode("Description");
            if (descriptionNode != null)
                hero.Description = descriptionNode.InnerText;
            else
                hero.Description = "";

            // Read multiple title nodes
            var titleNodes = heroNode.SelectNodes("Titles/Title");
            var titleList = new List<string>();
            if (titleNodes != null)
            {
                titleList.AddRange(from XmlNode titleNode in titleNodes select titleNode.InnerText);
            }


            // Fall back to a single "Title" node
            var singleTitleNode = heroNode.SelectSingleNode("Title");
            // A Titles list takes precedence: Titles holding A and B gives [A, B], while a lone
            // Title C with no Titles entries gives [C].
            if (!titleList.Any() && singleTitleNode != null)
            {
                titleList.Add(singleTitleNode.InnerText);
            }

            hero.Titles = titleList;


            // Entries are not checked for duplicates, so a name that appears in two files is added
            // twice.
            _heroes.Add(hero);
        }
    }

    private void ClassifyHeroes()
    {
        foreach (var hero in _heroes)
            if (hero.IsFemale)
                _femaleHeroes.Add(hero);
            else
                _maleHeroes.Add(hero);
    }
}

public class HeroName
{
    public int Age { get; set; } = 25;
    public string Name { get; set; }
    public bool IsFemale { get; set; }
    public string Description { get; set; } = "";
    public override string ToString()
    {
        // Joins name, gender flag, age and first title, e.g. "Ana:True:30:Queen"; with no titles,
        // the last part is empty.
        return $"{Name}:{IsFemale}:{Age}:{(Titles.Count > 0 ? Titles[0] : "")}";
    }

    public List<string> Titles { get; set; } = [];
}
