/*
 * Serializes a Filter to JSON through the base serializer, passing it the member names curves and
 * keys; this static method hides the base method of the same name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class StudioJsonUtility : StudioSerializerUtility {
        public static new string ToAssemblyString(Filter filter)
        {
            return StudioSerializerUtility.ToJson(filter, new HashSet<string>(new []{"curves", "keys"}));
        }
    }
}
