using System.Collections.Generic;

namespace BloodLust.helpers;

/// <summary>
/// Plain data for one XML Hero entry. The property defaults apply when an element is absent.
/// </summary>
public class HeroName
{
    public string Name { get; set; } = "";
    public bool IsFemale { get; set; }
    public int Age { get; set; } = 25;
    public string Description { get; set; } = "";

    /// <summary>
    /// タイトル候補リスト。
    /// 互換のため XML に Titles が無ければ Title から 1 要素だけ初期化。
    /// </summary>
    public List<string> Titles { get; set; } = [];

    public override string ToString()
    {
        return $"{Name}:{IsFemale}:{Age}:{(Titles.Count > 0 ? Titles[0] : "")}";
    }
}
