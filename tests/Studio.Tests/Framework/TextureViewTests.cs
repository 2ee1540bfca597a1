using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class TextureViewTests
    {
        // A view keeps the aspect of the RenderTexture its RawImage shows: a 200x100 view of a
        // 1920x1080 texture grows to 112.5 high.
        [Fact]
        public void ViewFollowsItsRenderTextureAspect()
        {
            Player.Reset();
            var view = new GameObject("Camera view", typeof(RectTransform));
            view.AddComponent<RawImage>().texture = new RenderTexture(1920, 1080, 24);
            view.AddComponent<MaintainAspectRatio>();
            var rect = (RectTransform)view.transform;
            rect.sizeDelta = new Vector2(200, 100);
            Player.Tick(0.02f);
            Assert.Equal(112.5f, rect.sizeDelta.y, 3);
            Assert.Equal(200f, rect.sizeDelta.x);
        }
    }
}
