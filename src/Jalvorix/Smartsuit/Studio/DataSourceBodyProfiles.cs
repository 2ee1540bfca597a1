/*
 * Holds body profiles and looks them up by name or by uuid, each a linear scan in list order that
 * returns the first match.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "BodyProfiles.Asset", menuName = "Studio/Sources/Body Profiles data", order = 2)]
    public class DataSourceBodyProfiles : StudioDataSource<BodyModel>
    {
        public override void Init()
        {
        }

        /// <summary>
        /// Returns the first profile with this name other than the passed profile, or null when
        /// there is none.
        /// </summary>
        public BodyModel OtherProfileWithSameName(string name, BodyModel profile)
        {
            foreach (BodyModel bm in _data)
            {
                if (bm.name == name && bm != profile)
                {
                    return bm;
                }
            }

            return null;
        }

        public BodyModel GetProfileByName(string name)
        {
            foreach (BodyModel bm in _data)
            {
                if (bm.name == name)
                {
                    return bm;
                }
            }

            // A missing name yields a new empty BodyModel rather than null, unlike GetByUUID, so
            // the result is never null.
            return new BodyModel();
        }

        public BodyModel GetByUUID(string uuid)
        {
            foreach (BodyModel bm in _data)
            {
                if (bm.uuid == uuid)
                {
                    return bm;
                }
            }

            return null;
        }

        public bool Exists(string uuid)
        {
            foreach (BodyModel bm in _data)
            {
                if (bm.uuid == uuid)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
