/*
 * Returns the Enabled string unchanged as the setting's value, null included.
 */
namespace Jalvorix.MotionLibrary.Models {

    internal class EnabledRemoveStopWordsList : IEnabledRemoveStopWords
    {
        public string Enabled { get; set; }

        public string GetValue()
        {
            return Enabled;
        }
    }
}
