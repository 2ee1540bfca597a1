/*
 * Checks that a Face3DEntry shows its face on a child head model, where FaceApplyTo3D puts each
 * face action's value on the blend shape named prefix plus action plus postfix. With prefix
 * "head." and postfix "_L", jawOpen lands on head.jawOpen_L at index 1 and eyeBlinkLeft on index
 * 2. head.tongueOut_L has no action and stays 0, and cheekPuff has no shape and is skipped. A
 * later SetActionValue reaches the mesh on the next tick.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Face = Studio.Scripts.Definitions.Face.Face;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class FaceDisplayTests
    {
        [Fact]
        public void AFaceEntrysModelFollowsTheFaceValuesOnTheBlendShapesOfTheSameName()
        {
            Player.Reset();
            var face = new Face { faceId = "f1" };
            face.actions.Add(new FaceAction { blendShape = "jawOpen", value = 0.25f });
            face.actions.Add(new FaceAction { blendShape = "eyeBlinkLeft", value = 0.5f });
            face.actions.Add(new FaceAction { blendShape = "cheekPuff", value = 1f });

            var entry = new GameObject("Face3DEntry");
            // Inactive until the head and its FaceApplyTo3D are added beneath it, so the entry
            // starts with its model in place.
            entry.SetActive(false);
            entry.AddComponent<Face3DEntry>().Init(0, face);
            var model = new GameObject("Head");
            model.transform.SetParent(entry.transform, false);
            var skin = model.AddComponent<SkinnedMeshRenderer>();
            // The head model's blend shapes, as the art names them: a prefix and a suffix around the face's names.
            skin.sharedMesh = new Mesh();
            ((List<string>) Scene.Get(skin.sharedMesh, "_blendShapes")).AddRange(new[] { "head.tongueOut_L", "head.jawOpen_L", "head.eyeBlinkLeft_L" });
            var apply = model.AddComponent<FaceApplyTo3D>();
            Scene.Wire(apply, "prefix", "head.");
            Scene.Wire(apply, "postfix", "_L");
            entry.SetActive(true);
            Player.Tick(0.02f);

            Assert.Equal(new[] { 0f, 0.25f, 0.5f }, new[] { skin.GetBlendShapeWeight(0), skin.GetBlendShapeWeight(1), skin.GetBlendShapeWeight(2) });
            face.SetActionValue("jawOpen", 0.75f);
            Player.Tick(0.02f);
            Assert.Equal(0.75f, skin.GetBlendShapeWeight(1));
        }
    }
}
