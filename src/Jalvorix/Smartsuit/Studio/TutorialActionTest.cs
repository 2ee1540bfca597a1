/*
 * Component with three public parameterless methods that only write a log line. Their shape fits
 * GenericAction, which looks up public methods by name and calls them without arguments.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class TutorialActionTest : MonoBehaviour
    {
        [StudioGenericMethod]
        public void TestTut()
        {
            Debug.Log("Hello from TestTut");
        }

        [StudioGenericMethod]
        public void TestTut2()
        {
            Debug.Log("Hello from TestTut2");
        }

        [StudioGenericMethod]
        public void TestTut3()
        {
            Debug.Log("Hello from TestTut3");
        }
    }
}
