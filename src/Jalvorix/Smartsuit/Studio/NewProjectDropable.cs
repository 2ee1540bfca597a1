/*
 * Collects profile heads dropped onto the new-project panel and keeps them as the project's
 * default profiles. A drag that starts on a ProfileHead publishes its ghost copy in the static
 * ProfileHead.dragHead. OnDrop adopts that ghost, and ProjectView later reads the held uuids
 * through defaultProfiles. Reset destroys the adopted heads so the panel starts empty.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio
{
    public class NewProjectDropable : MonoBehaviour, IDropHandler
    {
    

        public float   droppedSize = 32;
        public Transform profilesContainer;

        private Outline                 outline;
        private List<ProfileHead>       heads    = new List<ProfileHead>();

        private void Start()
        {
            outline = gameObject.GetComponentPerformance<Outline>();
        }

        private void Update()
        {
            // The outline is lighter while any head is being dragged, as a cue that the panel
            // takes drops.
            if (ProfileHead.dragHead) outline.effectColor = Colors.LightGrey;
            else outline.effectColor = Colors.White;

        }

        public List<string> defaultProfiles
        {
            get
            {
                var ret = new List<string>();
                foreach (ProfileHead head in heads)
                {
                    ret.Add(head.profile.uuid);
                }

                return ret;
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (ProfileHead.dragHead)
            {
                var accept = true;

                // A profile whose uuid is already held is refused, so each profile appears at most
                // once.
                foreach (ProfileHead head in heads)
                {
                    //profile already exists
                    if (head.profile.uuid == ProfileHead.dragHead.profile.uuid) accept = false;
                }

                if (accept)
                {
                    // Marking the ghost as dropped stops ProfileHead.OnEndDrag from sliding it
                    // back and destroying it. The ghost is then shrunk to a droppedSize square
                    // that shows one letter at font size 11, and it is moved into the container.
                    ProfileHead.dragHead.droppedOK = true;
                    ProfileHead.dragHead.SetSizeAndText(new Vector2(droppedSize, droppedSize), 1, 11);
                    ProfileHead.dragHead.transform.SetParent(profilesContainer);
                    heads.Add(ProfileHead.dragHead);
                }
            }
        }

        public void Reset()
        {
            foreach (ProfileHead head in heads)
            {
                if (head) Destroy(head.gameObject);
            }

            heads.Clear();
        }
    }
}
