/*
 * Network-fed face: alive, and recordable only if the base also allows, while timeToLive stays
 * above zero.
 */
using Studio.Scripts.Definitions.Face;

namespace Studio.Scripts.Face.Input
{
    public class NetworkedFace : Definitions.Face.Face
    {
        public string ipAddress;
        public string appProvider;
        public float timeToLive;

        public override bool IsAlive => timeToLive > 0f;

        public override bool Recordable => base.Recordable && IsAlive;
    }
}
