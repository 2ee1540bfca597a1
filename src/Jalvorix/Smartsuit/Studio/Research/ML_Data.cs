using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio.Research
{
    /// <summary>
    /// One machine-learning row: the filters' input titles and their values, in filter order.
    /// </summary>
    public class ML_Data
    {
        public List<string> titles = new List<string>();
        public List<float> values = new List<float>();
    }
}
