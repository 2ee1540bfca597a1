/*
 * Gives the Enabled flag as lowercase text: true becomes "true", false becomes "false".
 */
namespace Jalvorix.MotionLibrary.Models {

    internal class EnabledRemoveStopWordsBool : IEnabledRemoveStopWords
    {
        public bool Enabled { get; set; }
        
        public string GetValue()
        {
            return Enabled.ToString().ToLower();
        }
    }
}
