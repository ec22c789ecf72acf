using System;
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.Prefabs2;

namespace BloodLust.Encyclopedia
{
    /// <summary>
    /// A prefab extension will modify a view/widget xml file automatically by providing an insertion location 
    /// and the path to another prefab.
    /// This makes creating complicated customizations to an existing menu very easy.
    /// </summary>
    [PrefabExtension("EncyclopediaHeroPage", "descendant::Widget[@Id='InfoContainer']")]
    public class HeroBloodLustPrefabExtension : PrefabExtensionInsertPatch
    {
        /// <summary>
        /// Adds the HeroPageBloodLust prefab to the InfoContainer widget matched by the XPath
        /// above, keeping the page's existing children.
        /// </summary>
        public override InsertType Type => InsertType.Append;

        [PrefabExtensionFileName(isLongTerm: true)] // the engine can cache this file because we do not intend to change it
        public string File => "HeroPageBloodLust";
    }
}
