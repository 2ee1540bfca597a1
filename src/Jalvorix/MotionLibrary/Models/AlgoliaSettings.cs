/*
 * Declares a copy-scope enum with lowercase serialized names and three interfaces that each return
 * a string value.
 */
using System.Runtime.Serialization;
using Jalvorix.MotionLibrary.Models;
using Sirenix.OdinInspector;
using Newtonsoft.Json;

namespace Jalvorix.MotionLibrary.Models
{
    internal enum CopyScope
    {
        /// <summary>
        /// Serializers that read EnumMember emit these lowercase names instead of the upper-case
        /// identifiers.
        /// </summary>
        [EnumMember(Value = "settings")]
        SETTINGS,
        [EnumMember(Value = "synonyms")]
        SYNONYMS,
        [EnumMember(Value = "rules")]
        RULES
    }
    
    internal interface IEnabledRemoveStopWords
    {
        string GetValue();
    }

    internal interface IIgnorePlurals
    {
        string GetValue();
    }

    internal interface IAllRadius
    {
        string GetValue();
    }
}
