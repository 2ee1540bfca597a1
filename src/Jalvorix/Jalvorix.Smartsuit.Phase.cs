namespace Jalvorix
{
    /// <summary>
    /// The entire movement of one foot might not be the same in lock, sliding and gait cycle.
    /// lets text both feet seperatly but not worry on the actual switch_status. thats for the developent of the IK
    /// foot Flat - number reaches 0.85-1, variants with trajectory. The foot has contact with the ground. Nothing to check.
    /// PreSwing - numbers -0.4 - 0.85. Need to know how close is it. mainly positive acceleration on sharp velocity. Cog Vel switches from negative
    /// Swing - thats when stride is primarily horizontal and there is no ground contact. 
    /// Load Response - can it be merged with footflat? its a fast transition.
    /// </summary>
    public enum Phase
    {
        /// <summary>
        /// Gait phases for one foot; see the summary for the value ranges of each phase.
        /// </summary>
        FootFlat, PreSwing, Swing, Loading,
        Stance = FootFlat, Acceleration = PreSwing, Strike = Loading
    }
}
