/*
 * Empty base component for view entries, built on Odin's SerializedMonoBehaviour.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ViewEntry : SerializedMonoBehaviour
    {

    }
}
