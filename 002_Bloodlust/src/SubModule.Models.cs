using System;
using System.Linq;
using TaleWorlds.Core;

namespace Bloodlust
{
    public partial class SubModule
    {
        /// <summary>
        /// Wraps the model that the starter holds for TBase (the last one added) in a new TModel and
        /// adds it, so that TModel answers for TBase and forwards what it does not change.
        /// </summary>
        private static void AddModel<TModel, TBase>(IGameStarter gameStarterObject)
            where TModel : TBase
            where TBase : GameModel
        {
            TBase previousModel = gameStarterObject.Models.OfType<TBase>().LastOrDefault();
            gameStarterObject.AddModel((TModel)Activator.CreateInstance(typeof(TModel), previousModel));
        }
    }
}
