/*
 * Creates, stores and deletes VR props, keeping the prop data source in step with a persistor
 * asset and raising events after successful operations. A new prop copies the first profile
 * matching a prop type or a profile UUID. It then gets a name made unique against the existing
 * props, a fresh GUID and the motion capture visibility state, and is added to the source only if
 * saving succeeds. LoadProps replaces the source contents with the persisted props when a
 * persistor is set.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;
using VisibilityState = TargetDevice.VisibilityState;
 
namespace Jalvorix.Smartsuit.Studio
{
       [CreateAssetMenu(fileName = "StoreProp.Asset", menuName = "Studio/Stores/VR prop", order = 2)]
    public class StoreProp : SourceStore
    {
        public SourcePersistorProp persistor;
        public StudioEventProp OnStoreProp;
        public StudioEventProp OnNewProp;
        public StudioEventProp OnDeleteProp;
        public DataSourceProp source;
        public DataSourcePropProfile profiles;
        public void LoadProps()
        {
            if (persistor)
            {
                source.Clear();
                source.AddRange(persistor.LoadProps());
            }
        }
        public bool Store(Prop prop)
        {
            if (persistor && persistor.Save(prop))
            {
                OnStoreProp?.Raise(prop);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The source entry is removed only after the persistor confirms the delete.
        /// </summary>
        public bool Delete(Prop prop)
        {
            if (persistor && persistor.Delete(prop))
            {
                source.Remove(prop);
                OnDeleteProp?.Raise(prop);
                return true;
            }
            return false;
        }


        public void CreateProp(VrPropType propType)
        {
            var result = new Prop();
            // Uses a clone of the first profile whose type matches, not the profile entry itself;
            // with no match the name comes from the switch below.
            result.profile = profiles.Data.FirstOrDefault(p => p.propType == propType)?.Clone(fullCopy:true);
            if (result.profile != null)
            {
                result.name =
                    CrossPlatform.MakeUniqueName(result.profile.name + "-1", source.Data);
            }
            else
            {
                // Without a profile, camera props start from "camera-1" and every other type from
                // "prop-1", before MakeUniqueName checks the name against existing props.
                switch (propType)
                {
                    case VrPropType.CAMERA:
                        result.name =
                            CrossPlatform.MakeUniqueName("camera-1", source.Data);
                        break;
                    default:
                        result.name =
                            CrossPlatform.MakeUniqueName("prop-1", source.Data);
                        break;   
                }
            }
            
            
            result.uuid = Guid.NewGuid().ToString();
            result.VisibilityState = VisibilityState.MotionCaptureSystem; //default option
            // Saving comes first; if it fails, the prop is neither added to source nor announced.
            if (Store(result))
            {
                source.Add(result);
                OnNewProp?.Raise(result);
            }
        }
        
        
        public void CreateProp()
        {
            CreateProp(VrPropType.NORMAL);
        }
        
        
        
        public void CreateCameraProp()
        {
            CreateProp(VrPropType.CAMERA);
        }
        public void CreateProp(string profileId)
        {
            var result = new Prop();
            // Unlike the type-based overload, an unknown profile UUID creates nothing and returns
            // without a message.
            result.profile = profiles.Data.FirstOrDefault(p => p.uuid == profileId)?.Clone(fullCopy:true);
            if (result.profile == null)
                return;
            
            result.name =
                CrossPlatform.MakeUniqueName(result.profile.name+"-1", source.Data);
            result.uuid = Guid.NewGuid().ToString();
            result.VisibilityState = VisibilityState.MotionCaptureSystem; //default option
            if (Store(result))
            {
                source.Add(result);
                OnNewProp?.Raise(result);
            }
        }
    }
}
