/*
 * Asset created from the editor menu that holds the ModalRule list ModalFactory searches by
 * identity name.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Modal
{
    [CreateAssetMenu(order = 100, fileName = "Modal rules", menuName = "Studio/Sources/Modal rules")]
    public class ModalRulesDataSource : StudioDataSource<ModalRule> {}
}
