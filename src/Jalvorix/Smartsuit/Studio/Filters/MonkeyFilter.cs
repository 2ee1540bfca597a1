/*
 * Records a hips path from a Monkey helper during a fast baking playback, then replays it. Bake
 * rewinds playback and plays the take at ten times speed with looping off. During that pass
 * AfterFrame updates the Monkey and stores the hips position for each frame. When the finish-loop
 * event fires, baking ends, and later frames just copy the cached position back onto the hips.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[System.Serializable]
    public class MonkeyFilter : Filter{
       Monkey monkey;
        Transform hips;

        [FilterFunc(Title="Swap Contact")]
        public void MakeKeySwap()
        {
        // Rounds the first curve at the playhead to 0 or 1, then passes that value 0.01 before the
        // playhead and its complement at it; for example, 0.8 gives 1 and then 0.
        float current = RawPlayback.S_CurrentTimeProgress;
        float v = Mathf.Round(curves[0].Evaluate(current));    
        Weight(current-0.01f, v);
        Weight(current, 1-v);
        NotifyChange();
        }

        protected override void Start() 
        {
          Dirty = true;
          if (!hips)
          {
            hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
          Debug.Log("hip set"+hips.name);
          }
        }
        public override void RunPreprocess() {
            Bake();
        }
        [FilterFunc(Title = "Bake")]
        public void Bake() {
            Preprocessing = true;
            baked = false;
            // One slot per recording frame, indexed by currentFrame in AfterFrame.
            hipCache = new Vector3[RawPlayback.currentRecording.FramesCount];
            RawPlayback.GoToS(0);
            RawPlayback.PlaybackSpeedS = 10;
            RawPlayback.LoopS = false;
            RawPlayback.PlayS();
            
            // The handler unsubscribes itself on its first call, which also restores normal speed
            // and marks the cache as baked.
            RawPlayback.OnFinishLoop += RawPlayback_OnFinishLoop;
        }

        private void RawPlayback_OnFinishLoop() {
            Preprocessing = false;
            baked = true;
            RawPlayback.PlaybackSpeedS = 1;
            RawPlayback.OnFinishLoop -= RawPlayback_OnFinishLoop;
        }   

        

         [FilterFunc(Title = "Debug")]
        public void debugMessages() {
            Debug.Log("Monkey cache lenth = "+hipCache.Length + ", "+ TotalFrames+ " got frame " + lastframegot);
        }
        protected override void BeforeFrame(float normalizedTime, int currentFrame) 
        {

        }
        private bool baked = false;
        private Vector3[] hipCache;
        public override Color GetCurveColor(int i) {
          if(i == 0)
            return Colors.Filter.MonkeyColor;
          else 
            return Color.white;
        }

        private int lastframegot;
        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame) 
        {
            float weight = Weight(NormalizedTime);
            if (!Preprocessing && baked)
            {
              // Once baked, only the cached hips position is used and the Monkey is not updated.
              hips.position = hipCache[currentFrame];
              return;
            }
            Vector3 originalPosition = hips.position;
            // The Monkey is created on first use, or again if its root is gone.
            if (monkey == null || monkey.root == null) {
                Debug.Log("try to set monkey");
                monkey = new Monkey(FilteredActor.transform);
                monkey.ZeroPosition();
              Debug.Log("monkey "+ monkey.root.name);
            }
            // At frame 0 the Monkey is reset to the current pose before updating.
            if (currentFrame == 0) {
                Debug.Log("Frame Zero");
                monkey.MonkeyThisPosition();
            }

            
            monkey.Update();
            monkey.DrawDebugMonkey();
            
      
            if (Preprocessing)
            {
              hipCache[currentFrame] = hips.transform.position;
              lastframegot = currentFrame;
            }
            
            
        }

    }
}
