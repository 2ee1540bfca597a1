/*
 * Manages body model profiles held in a profile data source and saved through a persistor asset.
 * Storing, deleting and adding each go to the persistor first, and raise the matching event only
 * after it reports success. Without a persistor every save and delete returns false, and
 * LoadProfiles leaves the list as it is. Lookups walk the in-memory list: by UUID they return null
 * when nothing matches, and by name they fall back to BodyModel.Default().
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreBodyModel.Asset", menuName = "Studio/Stores/Body model", order = 2)]
    public class StoreBodyModel : SourceStore
    {
        public SourcePersistorBodyModel persistor;
        public StudioEventBodyModel OnStoreProfile;
        public StudioEventBodyModel OnNewProfile;
        public StudioEventBodyModel OnDeleteProfile;
        public DataSourceBodyProfiles profiles;

        public bool Store(BodyModel bodyModel)
        {
            var result = persistor ? persistor.Save(bodyModel) : false;

            if (result)
            {
                if (OnStoreProfile)
                    OnStoreProfile.Raise(bodyModel);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the entry, removes it from list and raise event that it was deleted
        /// </summary>
        public bool Delete(BodyModel bodyModel)
        {
            // The list entry is removed only after the persistor confirms deletion, so a failed
            // delete leaves the profile listed.
            var result = persistor ? persistor.Delete(bodyModel) : false;

            if (result)
            {
                profiles.Remove(bodyModel);

                if (OnDeleteProfile)
                    OnDeleteProfile.Raise(bodyModel);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks if not allready known
        /// </summary>
        public bool Add(BodyModel bodyModel)
        {
            // Rejects the same instance and also any other profile with an equal name, logging a
            // warning and returning false in both cases.
            if (profiles.Contains(bodyModel))
            {
                Debug.LogWarning("Profile " + bodyModel.name + " is allready stored.");
                return false;
            }
            foreach (var p in profiles)
            {
                if (p.name == bodyModel.name)
                {
                    Debug.LogWarning("Profile " + bodyModel.name + " already exists.");
                    return false;
                }
            }

            // The profile is listed and given a fresh UUID before it is saved, so it stays in the
            // list even when Store returns false.
            this.profiles.Add(bodyModel);
            bodyModel.GenerateNewUUID();
            var result = Store(bodyModel);

            if (result)
            {
                if (OnNewProfile)
                    OnNewProfile.Raise(bodyModel);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The UUID set here is replaced by the one Add generates. If a profile named "New Profile"
        /// already exists, Add refuses it, and the returned model is neither listed nor saved.
        /// </summary>
        public BodyModel CreateAndAdd()
        {
            BodyModel b = new BodyModel();
            b.GenerateNewUUID();
            b.name = "New Profile";
            this.Add(b);
            return b;
        }

        public void LoadProfiles()
        {
            if (persistor)
            {
                profiles.Clear();
                profiles.AddRange(persistor.LoadProfiles());
            }
        }
        public BodyModel GetProfileByUUID(string uuid)
        {
            foreach (var p in profiles)
            {
                if (p.uuid == uuid)
                {
                    return p;
                }
            }
            return null;
        }
        public BodyModel FindSameProfile(string pName)
        {
            foreach (var p in profiles)
            {
                if (p.name == pName)
                {
                    return p;
                }

            }
            return BodyModel.Default();
        }

    }

}
