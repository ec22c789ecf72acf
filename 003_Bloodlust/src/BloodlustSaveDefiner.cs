/*
 * Registers BloodLustStruct and a string-keyed dictionary of it with the game's save system so
 * both can be written to and read from saves.
 */
using System.Collections.Generic;
using TaleWorlds.SaveSystem;

namespace BloodLust
{
    public class BloodlustSaveDefiner : SaveableTypeDefiner
    {
        public BloodlustSaveDefiner() : base(1727949032) { }
        protected override void DefineClassTypes()
        {
            // The class id 1 is scoped to this definer's base id and must stay fixed for existing
            // saves to load.
            this.AddClassDefinition(typeof(BloodLustStruct), 1, null);
        }
        protected override void DefineContainerDefinitions()
        {
            this.ConstructContainerDefinition(typeof(Dictionary<string, BloodLustStruct>));
        }
    }

}
