/*
 * Gives the Ignored flag as lowercase text, so true becomes "true" rather than "True".
 */
namespace Jalvorix.MotionLibrary.Models {

    internal class IgnorePluralsBool : IIgnorePlurals
    {
        public bool Ignored { get; set; }
        
        public string GetValue()
        {
            return Ignored.ToString().ToLower();
        }
    }
}
