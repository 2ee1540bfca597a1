/*
 * A test filter whose Start fills a 30-element Vector3 array on the first run and saves it during
 * playback, or logs each stored x value when the array already exists.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    public class ArrayTestFilter : Filter
    {
        [StudioSerializable] private Vector3 privateVector = Vector3.one;
        
        public Vector3[] v3Array;

        protected override void Start()
        {
            // A null array marks the first run; a non-null one is only logged, never refilled.
            if (v3Array == null)
            {
                Debug.Log("initializing v3array");
                v3Array = new Vector3[30];
                
                // Element i becomes (i, i, i), so index 3 holds (3, 3, 3).
                for (int i = 0; i < 30; i++)
                {
                    v3Array[i].x = i;
                    v3Array[i].y = i;
                    v3Array[i].z = i;
                }

                // Save runs only for playback actors, but the log below runs either way.
                if (FilteredActor.Actor.isPlayback)
                {
                    Save();
                }
                
                Debug.Log("Saved as well...");
            }
            else
            {
                foreach (Vector3 v3 in v3Array)
                {
                    Debug.Log(v3.x);
                }
            }
        }
    }
}
