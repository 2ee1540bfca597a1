/*
 * Holds props and links a prop profile list, into which a context menu action can save a copy of
 * the first prop's profile.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Props.Asset", menuName = "Studio/Sources/Prop data", order = 2)]
    public class DataSourceProp : StudioDataSource<Prop>
    {
        public DataSourcePropProfile prophiles;

        public override void Init()
        {
        }

        /// <summary>
        /// Clone keeps the uuid, so a fresh Guid is assigned to keep the saved copy distinct from
        /// the first prop's profile; with no profile list or no props it only logs.
        /// </summary>
        [ContextMenu("SaveProphile")]
        void SaveProfile()
        {
            if (prophiles && Data.Count > 0)
            {
                Debug.Log("Saving to " + prophiles.name);
                var other = Data[0].profile.Clone();
                other.uuid = Guid.NewGuid().ToString();
                prophiles.Add(other);
            }
            else
            {
                Debug.Log("no!");
            }
        }
    }
}
