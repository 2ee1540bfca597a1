using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

/// <summary>
/// Attached to a scene object, but Start and Update are empty, so it draws nothing on its own.
/// </summary>
public class MachineLearningDebugPanel : MonoBehaviour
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
