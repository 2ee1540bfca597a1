namespace NorreNix
{
    /// <summary>
    /// The studio's own random helpers; Filter.cs names it so that Random there is not
    /// UnityEngine.Random. No member is used yet.
    /// </summary>
    public static class Random
    {
    }
}
