/*
 * Keeps one actor's list of personalities and tracks which one is in use. On Awake, each listed
 * personality is swapped for an instantiated copy wired to the actor, and to the actor's Animator
 * when the copy has an AnimatorCopyPoseFiltered. The list is then rebuilt with the personality
 * found under the actor first, followed by the copies, and only MainPersonality entries start in
 * use. SetPersonality moves the in-use flag by persona, and from the second frame on LateUpdate
 * shows personality objects only while the actor is alive.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ActorPersonalities : MonoBehaviour
    {
        [SerializeField]
        SmartsuitStudioActor actor;
        public List<Personality> personalities = new List<Personality>();

        /// <summary>
        /// Returns the first entry whose Use is true, so if several are flagged the earliest one
        /// wins; null when none is in use.
        /// </summary>
        public Personality activePersonality
        {
            get
            {
                foreach (Personality p in personalities)
                {
                    if (p.Use)
                    {
                        return p;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Sets Use to true on every entry whose Persona equals the argument and false on all
        /// others; if nothing matches, no entry stays in use and activePersonality returns null.
        /// </summary>
        public void SetPersonality(Persona persona)
        {
            foreach (Personality p in personalities)
            {
                p.Use = p.Persona == persona;
            }
        }

        /// <summary>
        /// First entry whose Target equals the argument, or null.
        /// </summary>
        public Personality GetPersonalityByTarget(SkeletonTarget target)
        {
            foreach (Personality p in personalities)
            {
                if (target == p.Target)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Lets LateUpdate skip its very first call before it starts toggling objects.
        /// </summary>
        private bool skipFirst = false;



        private void Awake()
        {
            if (!actor)
            {
                // Falls back to a parent lookup when no actor was assigned; the rest of Awake
                // dereferences actor, so one must be found.
                actor = this.GetComponentInParentPerformance<SmartsuitStudioActor>();
            }

            List<Personality> fromChildren = new List<Personality>();

            foreach (Personality p in personalities)
            {
                // The copies, not the listed originals, end up in the list once it is rebuilt
                // below.
                GameObject obj = Instantiate(p.gameObject);
                obj.GetComponentPerformance<Personality>().Actor = actor;

                if (obj.GetComponentPerformance<AnimatorCopyPoseFiltered>())
                {
                    obj.GetComponentPerformance<AnimatorCopyPoseFiltered>().original = actor.GetComponentPerformance<Animator>();
                }

                fromChildren.Add(obj.GetComponentPerformance<Personality>());
            }

            // Rebuild order: the personality found under the actor goes to index 0 when present,
            // then the copies in their original order.
            personalities.Clear();
            if (actor.GetComponentInChildrenPerformance<Personality>())
            {
                personalities.Add(actor.GetComponentInChildrenPerformance<Personality>());
            }

            personalities.AddRange(fromChildren);
            foreach (Personality p in personalities)
            {
                // Only MainPersonality instances start in use; every other entry is switched off.
                p.Use = p is MainPersonality;
            }


        }



        void LateUpdate()
        {
            if (!skipFirst)
            {
                skipFirst = true;
                return;
            }

            // A personality object stays active while the actor is alive, and also when it is this
            // component's own GameObject; otherwise it is hidden.
            personalities.ForEach(p => p.gameObject.SetActive((p.gameObject == gameObject) || actor.actorAlive));
        }
    }
}
