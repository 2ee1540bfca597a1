/*
 * Builds a Jalvorix Transform turned 90 degrees about y and logs its forward vector, about
 * (1,0,0), from a background thread that does not keep the process alive.
 */
using System.Threading;
using UnityEngine;

namespace Jalvorix
{
    class TestThreadedTransform : MonoBehaviour
    {
        private Transform trans;

        // Start is called before the first frame update
        void Start()
        {
            trans = new Transform();
            trans.localRotation = Quaternion.Euler(0, 90, 0);
            Thread thread = new Thread(() =>
            {
                Debug.Log(trans.forward);
            }) {IsBackground = true};
            thread.Start();
        }
    }
}
