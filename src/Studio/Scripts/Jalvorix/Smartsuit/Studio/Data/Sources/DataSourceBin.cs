/*
 * Adds lookups to the bin data source that match a bin's profileId against a profile uuid or a
 * BodyModel's uuid, and a removal built on that match.
 */
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources
{
    [CreateAssetMenu(fileName = "Bin.Asset", menuName = "Studio/Sources/Bin data", order = 2)]
    public class DataSourceBin : StudioDataSource<Bin>
    {
        /// <summary>
        /// This is a linear scan over every bin that returns true at the first profileId equal to
        /// uuid.
        /// </summary>
        public bool HasProfile(string uuid)
        {
            foreach (var bin in _data)
            {
                if (bin.profileId == uuid)
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveWrapped(BodyModel model)
        {
            // Only the first matching bin is removed, and nothing happens when FindWrapped returns
            // null.
            var bin = FindWrapped(model);
            if (bin != null)
            {
                Remove(bin);
            }
        }

        public Bin FindWrapped(BodyModel model)
        {
            return _data.FirstOrDefault(b =>
            {
                if (b.profileId == model.uuid)
                {
                    return true;
                }

                return false;
            });
        }
    }
}
