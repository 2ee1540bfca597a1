/*
 * Checks, from the component's context menu, that the mags lookup returns an entry close to each
 * city's coordinates. It logs pass or fail for every city and then the total of failures.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioSourceChecker : MonoBehaviour
    {
        public StudioGeoCitiesData cities;
        public StudioMagsData mags;

        [ContextMenu("Verify mags")]
        public void VerifyCityMags()
        {
            int found = 0;
            foreach (var item in cities.allCities)
            {
                var mag = mags.Get(item.latitude,item.longitude);
                // A city passes when both coordinates are within 3. A city at 10, 20 that maps to
                // 12, 23.5 fails on longitude, since the gap is 3.5.
                bool result =Mathf.Abs(item.latitude - mag.latitude) <= 3 && Mathf.Abs(item.longitude - mag.longitude) <= 3;
                if(!result)
                {
                    found++;
                }
                Debug.Log(item.country + ", " + item.name  + " : " + result);
            }

            Debug.Log("Wrong found : " + found);

        }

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
