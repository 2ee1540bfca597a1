using Newtonsoft.Json.Linq;
using Studio.Scripts.Definitions.Generics;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.Utilities;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    internal class ExposeMotionsDataSource : ExposeDataSourceBase<StringValuable>
    {
        /// <summary>
        /// Exposes the Motions collection of the search state from the shared state store, looked
        /// up again on every access.
        /// </summary>
        internal override IChangeableDataSourceGeneric OnlineSource { get => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.Motions; }
    }
}
