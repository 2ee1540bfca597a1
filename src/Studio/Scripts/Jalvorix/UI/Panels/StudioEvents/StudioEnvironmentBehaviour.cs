/*
 * In Start, sends true to onEvaluate when targetEnvironment is PRODUCTION and false when it is
 * DEVELOPMENT. The inspector stores the enum's explicit values, 0 and 10.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class StudioEnvironmentBehaviour : MonoBehaviour
    {
        [SerializeField] private StudioEnvironment targetEnvironment;
        [SerializeField] private UnityEventBool onEvaluate;


        private void Start()
        {
            onEvaluate.Invoke(targetEnvironment == StudioEnvironment.PRODUCTION);
        }

        public enum StudioEnvironment
        {
            DEVELOPMENT = 0,
            PRODUCTION = 10
        }
    }
}
