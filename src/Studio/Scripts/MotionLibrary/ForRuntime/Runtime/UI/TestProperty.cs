/*
 * MonoBehaviour with a Title field that serves as its own serialized property; SaveProperty does
 * nothing.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using Scripts.Definitions;
    using UnityEngine;

    public class TestProperty : MonoBehaviour, IHaveSerializedProperty
    {
        public string Title;

        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
