using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using Jalvorix.MotionLibrary;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Passes the changeable-data-source calls through to the Locations source of whichever
    /// publisher the variable holds when each call is made.
    /// </summary>
    public class ExposeOrganizationLocationsDataSource : SerializedMonoBehaviour, IChangeableDataSourceGeneric
    {
        /// <summary>
        /// Register and unregister each resolve the current publisher, so a handler must be removed
        /// before the selected publisher changes, or it stays on the previous publisher's source.
        /// </summary>
        public void RegisterOnChange(OnChangeableDataSourceChanged action) { this._publisher.Value.Locations.RegisterOnChange(action);}
        
        public void UnregisterOnChange(OnChangeableDataSourceChanged action) { this._publisher.Value.Locations.UnregisterOnChange(action);}
        
        public IReadOnlyList<IValuable> DataListGeneric { get => this._publisher.Value.Locations.DataListGeneric; }

        /// <summary>
        /// Reports StringValuable as the element type for consumers that inspect it.
        /// </summary>
        public Type GetDataType() { return typeof(StringValuable); }
        
        [SerializeField]
        private PublisherVariable _publisher;
    }
}
