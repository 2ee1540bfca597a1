/*
 * Declares only three parameters, two Smartsuit actor names and a distance, with no frame
 * processing of its own.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    using System;
    using UnityEngine;

    [Serializable]
    public class HandFilter : Filter
    {
        [FilterParam(Title = "Character 1", Source = FilterParam.SourceType.Smartsuit)]
        public string actorName1 = "";

        [FilterParam(Title = "Character 2", Source = FilterParam.SourceType.Smartsuit)]
        public string actorName2 = "";

        [FilterParam(Title = "Distance")]
        public float distance = 1f;
    }
}
