using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Holds no behaviour; the tick row is built by TimeSlice.
    /// </summary>
    public class TimeSlices : StudioBehavior
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
