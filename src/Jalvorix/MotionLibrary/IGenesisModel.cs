namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks the models the commerce REST client (UnityAPI.Api) reads into Result&lt;T&gt;.
    /// </summary>
    internal interface IGenesisModel
    {
    }
}
