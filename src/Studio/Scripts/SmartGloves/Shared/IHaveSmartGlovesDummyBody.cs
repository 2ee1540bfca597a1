/*
 * Lets an implementer return a SmartGlovesDummyBody and a list of SmartGloves instances.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.SmartGloves.Shared
{
    public interface IHaveSmartGlovesDummyBody
    {
        SmartGlovesDummyBody GetDummyBody();
        List<global::Jalvorix.Smartsuit.Studio.SmartGloves> GetSmartGloves();
    }
}
