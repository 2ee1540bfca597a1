namespace Jalvorix.Smartsuit.Studio.Research
{
    /// <summary>
    /// Panel of the machine learning tools for one actor.
    /// </summary>
    public class MachineLearningPanel : StudioPanel
    {
        public static MachineLearningPanel I;

        public SmartsuitStudioActor actor;

        void Awake()
        {
            I = this;
        }

        public void ShowPanel(SmartsuitStudioActor actor)
        {
            this.actor = actor;
            ShowPanel();
        }
    }
}
