/*
 * Provides an asset-creatable data source of integers and the serializable integer wrapper it
 * stores.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "IntValuableDataSource.asset", menuName = "Studio/Motion Library/Sources/Int")]
    public class IntValuableDataSource : InitializableDataSource<IntValuable> {}

    [Serializable]
    public class IntValuable : IValuable
    {
        [SerializeField]
        private int _value;

        public int Value
        {
            get => _value;
            set => _value = value;
        }

        /// <summary>
        /// The decimal text form is the string key used to match entries, so 42 matches "42".
        /// </summary>
        public string AsValue() { return this.Value.ToString(); }
    }
}
