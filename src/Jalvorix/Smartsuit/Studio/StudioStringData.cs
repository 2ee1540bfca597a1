/*
 * Defines two IValuable wrappers and a string data-source asset. DictionaryValuable holds a string
 * pair: its key serves as both its value and its Title, and its value is exposed as URL. It
 * converts implicitly from a KeyValuePair. StringValuable wraps one string, and StudioStringData
 * is a creatable StudioDataSource of StringValuable with an empty Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [System.Serializable]
    public class DictionaryValuable : IValuable
    {
        /// <summary>
        /// Private and without SerializeField, so Unity's serializer does not store it.
        /// </summary>
        private KeyValuePair<string, string> value;

        public KeyValuePair<string, string> Value {
            get { return value; }
            set { this.value = value; }
        }

        public string AsValue()
        {
            return value.Key;
        }

        public string Title {
            get
            {
                return value.Key;
            }
        }

        public string URL {
            get
            {
                return value.Value;
            }
        }

        public static implicit operator DictionaryValuable(KeyValuePair<string, string> pair) =>
            new DictionaryValuable { value = pair };
    }

    [System.Serializable]
    public class StringValuable : IValuable
    {
        public string value;

        public string AsValue()
        {
            return value;
        }
    }

    [CreateAssetMenu(fileName = "Strings.Asset", menuName = "Studio/Sources/Strings data", order = 2)]
    public class StudioStringData : StudioDataSource<StringValuable>
    {
        public override void Init()
        {

        }
    }
}
