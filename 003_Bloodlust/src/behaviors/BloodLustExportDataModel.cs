/*
 * Groups three string-keyed maps of BloodLustStruct values behind public get/set properties; none
 * is initialised, so each starts null.
 */
using System.Collections.Generic;

namespace BloodLust.behaviors
{
    public class BloodLustExportDataModel
    {
        public Dictionary<string, BloodLustStruct> BloodLustData { get; set; }

        public Dictionary<string, BloodLustStruct> BloodLustEnemySolider { get; set; }

        public Dictionary<string, BloodLustStruct> BloodLustMainHeroSolider { get; set; }
    }
}
