using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using UnityEngine;
using Jalvorix.MotionLibrary;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Passes the changeable-data-source calls through to the IMDB source of whichever publisher
    /// the variable holds at the time of each call.
    /// </summary>
    public class ExposeOrganizationIMDBDataSource : SerializedMonoBehaviour, IChangeableDataSourceGeneric
    {

        /// <summary>
        /// The publisher is resolved on every call, so a handler must be unregistered while the
        /// same publisher is still selected, or it stays attached to the old source.
        /// </summary>
        public void RegisterOnChange(OnChangeableDataSourceChanged action) { this._publisher.Value.ImdbSource.RegisterOnChange(action);}

        public void UnregisterOnChange(OnChangeableDataSourceChanged action) { this._publisher.Value.ImdbSource.UnregisterOnChange(action);}

        public IReadOnlyList<IValuable> DataListGeneric { get => this._publisher.Value.ImdbSource.DataListGeneric; }

        /// <summary>
        /// Reports DictionaryValuable as the item type, whatever the forwarded source holds.
        /// </summary>
        public Type GetDataType() { return typeof(DictionaryValuable); }

        [SerializeField]
        private PublisherVariable _publisher;
    }
}
