/*
 * Lets a cart entry remove its clip from the parent instancer's data source.
 */
using Jalvorix.MotionLibrary;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary
{
    class MotionLibraryCartEntryController : MotionLibraryEntryController
    {
        public void Remove(GameObject entry)
        {
            Remove<MotionLibraryClip>(entry);
        }
    }
}
