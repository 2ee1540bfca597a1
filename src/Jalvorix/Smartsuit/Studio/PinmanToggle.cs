/*
 * Exposes a ShowSkeleton flag for the actor this object sits under. Start finds the actor through
 * an IActorProvider in a parent, then the MainPersonality in that actor's children, and the
 * property reads and writes that component's flag. Before Start, or if either lookup fails, reads
 * return false and writes are dropped. Property returns the component itself.
 */
using Studio.Scripts.Definitions;
using UnityEngine;
using NorreNix;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class PinmanToggle : MonoBehaviour, IHaveSerializedProperty
    {
        private SmartsuitStudioActor actor;
        private MainPersonality mainPersonality;


        private void Start()
        {
            GetMainPersonality();
        }

        private void GetMainPersonality()
        {
            actor = this.GetComponentInParentPerformance<IActorProvider>()?.Actor;
            mainPersonality = actor?.GetComponentInChildrenPerformance<MainPersonality>();
        }


        public bool ShowSkeleton
        {
            get
            {
                return mainPersonality?.ShowSkeleton ?? false;
            }

            set
            {
                if (mainPersonality != null) mainPersonality.ShowSkeleton = value;
            }
        }

        GameObject IHaveSerializedProperty.gameObject => this.gameObject;

        public object Property { get { return this; } }


        public void SaveProperty()
        {
            
        }
    }
}
