/*
 * Six suit branches valued 0 to 5, OutOfRange 6, plus four aliases reusing existing values.
 */
namespace Jalvorix.Smartsuit
{
    public enum Branch
    {
        LeftLeg,
        LeftArm,
        Head,
        RightArm,
        RightLeg,
        Spine,
        OutOfRange,
        Left = LeftLeg, Right = RightLeg, Center = Head, Top = Spine
    }
}
