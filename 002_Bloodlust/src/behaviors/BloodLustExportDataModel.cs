/*
 * Groups three nullable maps from string keys to BloodLustStruct values into one settable data
 * shape.
 */
using System.Collections.Generic;
using TaleWorlds.Library;

namespace BloodLust.behaviors;

public class BloodLustExportDataModel
{
    // 这些字典的键是字符串，值是 BloodLustStruct 结构
    public Dictionary<string, BloodLustStruct>? BloodLustData { get; set; }
    /// <summary>
    /// Null unless set, so callers must check before use.
    /// </summary>
    public Dictionary<string, BloodLustStruct>? BloodLustEnemySolider { get; set; }
    public Dictionary<string, BloodLustStruct>? BloodLustMainHeroSolider { get; set; }
}
