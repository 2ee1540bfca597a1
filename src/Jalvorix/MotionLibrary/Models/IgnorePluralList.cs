/*
 * Returns the Ignored string unchanged as the plurals setting's value, null included.
 */
namespace Jalvorix.MotionLibrary.Models {

    internal class IgnorePluralList : IIgnorePlurals
    {
        public string Ignored { get; set; }

        public string GetValue()
        {
            return Ignored;
        }
    }
}
