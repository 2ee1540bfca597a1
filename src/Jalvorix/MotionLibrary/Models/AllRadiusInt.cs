/*
 * Supplies a radius setting as text, e.g. Radius 250 gives "250".
 */
namespace Jalvorix.MotionLibrary.Models {

    internal class AllRadiusInt : IAllRadius
    {
        public int Radius { get; set; }

        public string GetValue()
        {
            return Radius.ToString();
        }
    }
}
