/*
 * Decides which incoming timestamps become exported frames at a fixed rate, snapping each accepted
 * time down to the last whole frame step reached.
 */
namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public struct EvaluatedFrame
    {
        public bool IsValid { get; }
        public float FixedTime { get; }

        public EvaluatedFrame(bool isValid, float fixedTime)
        {
            IsValid = isValid;
            FixedTime = fixedTime;
        }
    }

    public class FPSExportRule
    {
        private float _fps;
        private float previousTime;

        private float SPF => 1.0f / _fps;

        public FPSExportRule(float fps, float startTime)
        {
            _fps = fps;
            previousTime = 0.0f;
        }

        public EvaluatedFrame EvaluateTime(float newTime)
        {
            // With fps 10 (SPF 0.1) and previousTime 0, newTime 0.25 passes; the loop steps to
            // 0.1, 0.2, 0.3 and then backs off to 0.2, which becomes FixedTime.
            if (newTime >= previousTime + SPF)
            {
                while (previousTime <= newTime)
                {
                    previousTime += SPF;
                }
                previousTime -= SPF;

                return new EvaluatedFrame(true, previousTime);
            }
            // A rejected time leaves the state unchanged and reports the last accepted time.
            return new EvaluatedFrame(false, previousTime);
        }
    }
}
