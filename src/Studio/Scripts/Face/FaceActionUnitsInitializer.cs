/*
 * Fills a face action unit data source asset from a context-menu command, replacing its contents
 * with a fixed table that maps tracked action identifiers to blend shapes on a face mesh. Each
 * entry sets the weight, the clamp range, the sign rule and, for some, the remap range that
 * FaceActionUnit uses to turn a tracked value into a blend shape weight. Several entries share one
 * action identifier, so one tracked value can drive more than one blend shape, and some blend
 * shapes appear under two identifiers. The skin renderer is read only by getBlendShapeNames, which
 * lists the names on its shared mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio.Scripts.Face
{
    public class FaceActionUnitsInitializer : MonoBehaviour
    {
        /// <summary>
        /// This is the asset that InitForVisage clears and refills; it must be assigned before the
        /// menu command runs, because it is dereferenced unconditionally.
        /// </summary>
        [SerializeField] private FaceActionUnitsDataSource source;
        [SerializeField] private SkinnedMeshRenderer skin;

        /// <summary>
        /// Run from the component's context menu in the inspector; it clears the source, builds the
        /// table in order, then adds every entry in one call.
        /// </summary>
        [ContextMenu("Init for visage")]
        private void InitForVisage()
        {
            source.Clear();
            
            // Every entry's blend shape string is this prefix, a dot and a shape name, so changing
            // the prefix changes all entries at once.
            const string blendShapeName = "blendShape2";

            // Shared defaults: weight 100 with clamp 0..100 means a remapped value of 1 reaches
            // the top of the range exactly.
            var weight = 100.0f;
            var minimum = 0.0f;
            var maximum = 100.0f;
            
            var factionUnits = new List<FaceActionUnit>();


            var names = new List<string>(getBlendShapeNames());
            
            
            // Remap -0.5..0.5 centres the range: pure 0 gives 0.5 × 100 = 50, pure 0.5 gives 100
            // and pure -0.5 gives 0; rule ALL keeps it valid for either sign.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_nose_wrinkler",
                blendShape = $"{blendShapeName}.noseSneer_L",
                valueWeight = weight,
                rule = BlendRule.ALL,
                remapMin = -0.5f,
                remapMax = 0.5f
            });
            
            // Same action and settings as the previous entry, for the right-side shape.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_nose_wrinkler",
                blendShape = $"{blendShapeName}.noseSneer_R",
                valueWeight = weight,
                rule = BlendRule.ALL,
                remapMin = -0.5f,
                remapMax = 0.5f
            });
            
            
            // No remap range is set, so the defaults 0..1 apply and only positive values pass
            // Valid.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_jaw_z_push",
                blendShape = $"{blendShapeName}.jawForward",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });

          
            
            // Negative values drive this shape: Abs in weightedValue turns pure -0.3 into 0.3 ×
            // 300 = 90, and from about -0.33 the result is clamped at 100.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_jaw_x_push",
                blendShape = $"{blendShapeName}.jawRight",
                valueWeight =  300f,
                rule = BlendRule.NEGATIVE
            });
            
            // This is the positive half of the same action on the opposite shape, so one tracked
            // value moves jawRight or jawLeft depending on its sign.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_jaw_x_push",
                blendShape = $"{blendShapeName}.jawLeft",
                valueWeight = 300f,
                rule = BlendRule.POSITIVE
            });


            // At half weight, pure 1 reaches only 50, while the full-weight lip shapes below reach
            // 100 from the same value.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lower_lip_drop",
                blendShape = $"{blendShapeName}.jawOpen",
                valueWeight = weight / 2,
                rule = BlendRule.POSITIVE
            });
            
            // These full-weight lip shapes share the jawOpen action, each reaching 100 at pure 1.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lower_lip_drop",
                blendShape = $"{blendShapeName}.mouthLowerDown_L",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lower_lip_drop",
                blendShape = $"{blendShapeName}.mouthLowerDown_R",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            // Two entries share this action, one per side, with equal weight.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_upper_lip_raiser",
                blendShape = $"{blendShapeName}.mouthUpperUp_R",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_upper_lip_raiser",
                blendShape = $"{blendShapeName}.mouthUpperUp_L",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            
            // The lip stretcher drives three shapes per side: stretch and smile at half weight and
            // cheek squint at full weight, so pure 0.6 gives 30, 30 and 60.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lip_stretcher_left",
                blendShape = $"{blendShapeName}.mouthStretch_L",
                valueWeight = weight / 2,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lip_stretcher_left",
                blendShape = $"{blendShapeName}.mouthSmile_L",
                valueWeight = weight / 2,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_lip_stretcher_left",
                blendShape = $"{blendShapeName}.cheekSquint_L",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });

            

            
            // Mirrors the left lip stretcher entries with the _R shapes and the same weights.
            factionUnits.Add(new FaceActionUnit()
            {
                    minimum = minimum,
                    maximum = maximum,
                    actionId = "au_lip_stretcher_right",
                    blendShape = $"{blendShapeName}.mouthStretch_R",
                    valueWeight = weight / 2,
                    rule = BlendRule.POSITIVE
            });
                
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_lip_stretcher_right",
                        blendShape = $"{blendShapeName}.mouthSmile_R",
                        valueWeight = weight / 2,
                        rule = BlendRule.POSITIVE
            });
                    
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_lip_stretcher_right",
                        blendShape = $"{blendShapeName}.cheekSquint_R",
                        valueWeight = weight,
                        rule = BlendRule.POSITIVE
            });

            
            
                    
            // mouthPucker is driven by two actions with opposite rules: positive values here at
            // weight 100, and negative values of au_lip_presser below at weight 300.
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_lip_corner_depressor",
                        blendShape = $"{blendShapeName}.mouthPucker",
                        valueWeight = weight,
                        rule = BlendRule.POSITIVE
            });
                    
                    
            // At triple weight on the negative side, pure -0.2 already gives 60.
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_lip_presser",
                        blendShape = $"{blendShapeName}.mouthPucker",
                        valueWeight = 300f,
                        rule = BlendRule.NEGATIVE
            });

            // Brow entries for the left side; each action has one shape and full weight.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_left_outer_brow_raiser",
                blendShape = $"{blendShapeName}.browOuterUp_L",
                valueWeight =  weight,
                rule = BlendRule.POSITIVE
            });

            
            // browInnerUp is also the target of au_right_inner_brow_raiser, so the left and right
            // actions drive one shared shape.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_left_inner_brow_raiser",
                blendShape = $"{blendShapeName}.browInnerUp",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_left_brow_lowerer",
                blendShape = $"{blendShapeName}.browDown_L",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });


            
            // Weight 150 lets the blink reach the 100 cap from a pure value of about 0.67 (0.67 ×
            // 150 ≈ 100).
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_leye_closed",
                blendShape = $"{blendShapeName}.eyeBlink_L",
                valueWeight = weight * 1.5f,
                rule = BlendRule.POSITIVE
            });
                    
            // Negative values of the same action open the eye wide instead, at weight 300.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_leye_closed",
                blendShape = $"{blendShapeName}.eyeWide_L",
                valueWeight = 300f,
                rule = BlendRule.NEGATIVE
            });
            
            
            
            // Right-side brow and eye entries mirror the left ones with _R shapes and the same
            // weights and rules.
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_right_outer_brow_raiser",
                blendShape = $"{blendShapeName}.browOuterUp_R",
                valueWeight =  weight,
                rule = BlendRule.POSITIVE
            });

            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_right_inner_brow_raiser",
                blendShape = $"{blendShapeName}.browInnerUp",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });
            
            factionUnits.Add(new FaceActionUnit()
            {
                minimum = minimum,
                maximum = maximum,
                actionId = "au_right_brow_lowerer",
                blendShape = $"{blendShapeName}.browDown_R",
                valueWeight = weight,
                rule = BlendRule.POSITIVE
            });


            
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_reye_closed",
                        blendShape = $"{blendShapeName}.eyeBlink_R",
                        valueWeight = weight * 1.5f,
                        rule = BlendRule.POSITIVE
            });
                    
            factionUnits.Add(new FaceActionUnit()
            {
                        minimum = minimum,
                        maximum = maximum,
                        actionId = "au_reye_closed",
                        blendShape = $"{blendShapeName}.eyeWide_R",
                        valueWeight = 300f,
                        rule = BlendRule.NEGATIVE
            });



            // All entries are added in table order in one call, after the list is complete.
            source.AddRange(factionUnits);
        }

        /// <summary>
        /// Reads each blend shape name by index from the shared mesh; skin must be assigned, and a
        /// mesh with no blend shapes gives an empty array.
        /// </summary>
        public string[] getBlendShapeNames()
        {
            var mesh = skin.sharedMesh;
            var names = new string[mesh.blendShapeCount];
            for(var i =0; i<mesh.blendShapeCount; i++)
            {
                var name = mesh.GetBlendShapeName(i);
                names[i] = name;
            }

            return names;
        }
    }
}
