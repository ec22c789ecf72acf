namespace BloodLust.Encyclopedia
{
    using Bannerlord.UIExtenderEx.Attributes;
    using Bannerlord.UIExtenderEx.Prefabs2;

    /* Injects the BloodLust stats information into the Hero information page. */
    [PrefabExtension("EncyclopediaHeroPage", "descendant::Widget[@Id='InfoContainer']")]
    public class HeroBloodLustPrefabExtension : PrefabExtensionInsertPatch
    {
        /// <summary>
        /// Append adds the HeroPageBloodLust prefab after InfoContainer's existing children.
        /// </summary>
        public override InsertType Type => InsertType.Append;

        [PrefabExtensionFileName(true)]
        public string File => "HeroPageBloodLust";
    }
}
