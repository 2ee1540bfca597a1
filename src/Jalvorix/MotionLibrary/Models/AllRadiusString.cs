/*
 * Supplies the radius setting as the fixed text "all" instead of a number.
 */
namespace Jalvorix.MotionLibrary.Models
{
    internal class AllRadiusString : IAllRadius
    {
        public string GetValue()
        {
            return "all";
        }
    }
}
