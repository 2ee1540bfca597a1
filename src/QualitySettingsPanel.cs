using Jalvorix;
using NorreNix;

using Studio.Scripts.Definitions.Performance;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QualitySettingsPanel : StudioPanel
{
    /// <summary>
    /// Set in Awake to this instance; with several panels, the last one to wake is kept.
    /// </summary>
    public static QualitySettingsPanel I;

    public SelectInput vsyncInput;
    public SelectInput shadowsInput;
    public SelectInput shadowResInput;
    public SelectInput shadowProjInput;
    public SelectInput anisotropicFilteringInput;
    public SelectInput blendWeightsInput;

    public InputField shadowDistInput;
    public InputField shadowNearPlaneOffsetInput;
    public SelectInput shadowCascInput;
    public SelectInput antiAlizingInput;
    public InputField asyncUploadBufferSizeInput;
    public InputField asyncUploadTimeSliceInput;
    public Toggle billboardsFaceCameraPositionInput;
    public InputField loadBiasInput;
    public InputField masterTextureLimitInput;
    public InputField maximumLODLevelInput;
    public InputField maxQueuedFramesInput;
    public InputField particleRaycastBudgetInput;
    public InputField pixelLightCountInput;
    public Toggle realtimeReflectionProbesInput;
    public Toggle softParticlesInput;
    public Toggle softVegetationInput;
    private void Awake()
    {
        I = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // This Start hides the base one, so base.Start is called explicitly before the panel is
        // hidden at startup.
        base.Start();
        HidePanel();
    }

    private IEnumerator InitEnum()
    {
        // Reading waits until the end of the current frame; every control is then overwritten from
        // QualitySettings, discarding anything typed but not applied.
        yield return new WaitForEndOfFrame();

        // Each value is logged before being shown, so the console records what QualitySettings
        // held at every refresh.
        Debug.Log("VSyncInput " + QualitySettings.vSyncCount);
        // vSyncCount is used directly as the index, so the options must be listed in order from 0
        // upward.
        this.vsyncInput.index = QualitySettings.vSyncCount;

        Debug.Log("shadows " + QualitySettings.shadows);
        // Enum values are cast to indexes, so the option lists must follow each enum's numeric
        // order, for example ShadowQuality Disable, HardOnly, All as indexes 0, 1, 2.
        this.shadowsInput.index = (int)QualitySettings.shadows;

        Debug.Log("shadowRes " + QualitySettings.shadowResolution);
        this.shadowResInput.index = (int)QualitySettings.shadowResolution;

        Debug.Log("shadowProjInput " + QualitySettings.shadowProjection);
        shadowProjInput.index = (int)QualitySettings.shadowProjection;

        Debug.Log("shadowDistnput " + QualitySettings.shadowDistance);
        // Floats are written with ToString and later read with float.Parse, both using the current
        // culture.
        shadowDistInput.text = QualitySettings.shadowDistance.ToString();

        Debug.Log("shadowNearPlaneOffset " + QualitySettings.shadowNearPlaneOffset);
        shadowNearPlaneOffsetInput.text = QualitySettings.shadowNearPlaneOffset.ToString();

        Debug.Log("shadowCascadesInput " + QualitySettings.shadowCascades);
        // Inverse of SetShadowCascades: 0, 2 and 4 cascades become indexes 0, 1 and 2.
        shadowCascInput.index = QualitySettings.shadowCascades / 2;

        Debug.Log("anisotropicInput " + QualitySettings.anisotropicFiltering);
        anisotropicFilteringInput.index = (int)QualitySettings.anisotropicFiltering;

        Debug.Log("antialiasingInput " + QualitySettings.antiAliasing);
        // The sample count is halved to get the index, for example 4 samples become index 2,
        // except that 8 samples become index 3. SetAntiAliasing maps it back.
        antiAlizingInput.index = QualitySettings.antiAliasing == 8 ? 3 : (int)QualitySettings.antiAliasing / 2;
        Debug.Log("asyncuploadbufferInput " + QualitySettings.asyncUploadBufferSize);
        asyncUploadBufferSizeInput.text = QualitySettings.asyncUploadBufferSize.ToString();

        Debug.Log("asyncuploadtimeInput " + QualitySettings.asyncUploadTimeSlice);
        asyncUploadTimeSliceInput.text = QualitySettings.asyncUploadTimeSlice.ToString();

        Debug.Log("billboardsInput " + QualitySettings.billboardsFaceCameraPosition);
        this.billboardsFaceCameraPositionInput.isOn = QualitySettings.billboardsFaceCameraPosition;


        Debug.Log("blendweightsInput " + QualitySettings.skinWeights);
        // The halving inverts SetBlendWeights, which maps index n to 1 << n bones.
        this.blendWeightsInput.index = (int)QualitySettings.skinWeights/2;


        Debug.Log("lodBiasInput " + QualitySettings.lodBias);
        this.loadBiasInput.text = QualitySettings.lodBias.ToString();


        Debug.Log("masterTextureLimitInput " + QualitySettings.masterTextureLimit);
        this.masterTextureLimitInput.text = QualitySettings.masterTextureLimit.ToString();

        Debug.Log("maximumLODLevelInput " + QualitySettings.maximumLODLevel);
        this.maximumLODLevelInput.text = QualitySettings.maximumLODLevel.ToString();

        Debug.Log("maxQueuedFramesInput " + QualitySettings.maxQueuedFrames);
        this.maxQueuedFramesInput.text = QualitySettings.maxQueuedFrames.ToString();

        Debug.Log("particleRaycastBudgetInput " + QualitySettings.particleRaycastBudget);
        this.particleRaycastBudgetInput.text = QualitySettings.particleRaycastBudget.ToString();

        Debug.Log("pixelLightCountInput " + QualitySettings.pixelLightCount);
        this.pixelLightCountInput.text = QualitySettings.pixelLightCount.ToString();


        Debug.Log("realtimeReflectionProbesInput " + QualitySettings.realtimeReflectionProbes);
        this.realtimeReflectionProbesInput.isOn = QualitySettings.realtimeReflectionProbes;


        Debug.Log("softParticlesInput " + QualitySettings.softParticles);
        this.softParticlesInput.isOn = QualitySettings.softParticles;


        Debug.Log("softVegetationInput " + QualitySettings.softVegetation);
        this.softVegetationInput.isOn = QualitySettings.softVegetation;
    }

    public override void ShowPanel()
    {
        base.ShowPanel();
        // Recentres the panel on its parent each time it opens, then refreshes every control.
        gameObject.GetComponentPerformance<RectTransform>().localPosition = Vector2.zero;
        StartCoroutine(InitEnum());
    }


    public void SetVSync()
    {
        // Each Set method writes one setting, then restarts InitEnum so the control is refreshed
        // from the value QualitySettings reports.
        QualitySettings.vSyncCount = vsyncInput.index;
        StartCoroutine(InitEnum());
    }
    public void SetShadows()
    {
        // The cast does no range check, so an index beyond the enum's last value is passed to
        // QualitySettings unchanged.
        QualitySettings.shadows = (ShadowQuality)shadowsInput.index;
        StartCoroutine(InitEnum());
    } 

    public void SetShadowResolution()
    {
        QualitySettings.shadowResolution = (ShadowResolution) shadowResInput.index;
        StartCoroutine(InitEnum());
    }


    public void SetShadowProjection()
    {
        QualitySettings.shadowProjection = (ShadowProjection)shadowProjInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetShadowDistance()
    {
        // float.Parse throws on empty or non-numeric text; the setting is then not changed and
        // InitEnum does not restart, so the field keeps the bad text.
        QualitySettings.shadowDistance = float.Parse(shadowDistInput.text);
        StartCoroutine(InitEnum());
    }


    public void SetShadowNearPlaneOffset()
    {
        QualitySettings.shadowNearPlaneOffset = float.Parse(shadowNearPlaneOffsetInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetShadowCascades()
    {
        // Index 0, 1, 2 becomes 0, 2, 4 cascades.
        QualitySettings.shadowCascades = shadowCascInput.index * 2;
        StartCoroutine(InitEnum());
    }

    public void SetAnisotropicFiltering()
    {
        QualitySettings.anisotropicFiltering = (AnisotropicFiltering)anisotropicFilteringInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetAntiAliasing()
    {
        // Index 0 means no antialiasing; otherwise the index is a power of two, for example index
        // 3 gives 1 << 3 = 8 samples and index 1 gives 2.
        QualitySettings.antiAliasing = antiAlizingInput.index == 0 ? 0 : 1 << (int)antiAlizingInput.index;
        StartCoroutine(InitEnum());
    }
    public void SetAsyncUploadBufferSize()
    {
        // int.Parse rejects decimals such as 4.5, throwing before the setting is written.
        QualitySettings.asyncUploadBufferSize = int.Parse(asyncUploadBufferSizeInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetAsyncUploadSliceInput()
    {
        QualitySettings.asyncUploadTimeSlice = int.Parse(asyncUploadTimeSliceInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetBillboardsFaceCameraPositionInput()
    {
        QualitySettings.billboardsFaceCameraPosition = this.billboardsFaceCameraPositionInput.isOn;
        StartCoroutine(InitEnum());
    }

    /// <summary>
    /// Index 0, 1, 2 maps to 1, 2, 4 bones; for example index 2 gives 1 &lt;&lt; 2 = 4.
    /// </summary>
    public void SetBlendWeights()
    {
        // Parentheses make the shift happen before the cast to SkinWeights.
        QualitySettings.skinWeights= (SkinWeights) (1 << this.blendWeightsInput.index);
        StartCoroutine(InitEnum());
    }

    public void SetLoadBias()
    {
        // lodBias accepts fractions, so float.Parse is used here while the count and size fields
        // use int.Parse.
        QualitySettings.lodBias = float.Parse(loadBiasInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMasterTextureLimit()
    {
        QualitySettings.masterTextureLimit = int.Parse(masterTextureLimitInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMaximumLODLevelInput()
    {
        QualitySettings.maximumLODLevel = int.Parse(maximumLODLevelInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMaxQueuedFrames()
    {
        QualitySettings.maxQueuedFrames = int.Parse(maxQueuedFramesInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetParticleRaycastBudget()
    {
        QualitySettings.particleRaycastBudget = int.Parse(particleRaycastBudgetInput.text);
        StartCoroutine(InitEnum());
    }
    public void SetPixelLightCount()
    {
        QualitySettings.pixelLightCount = int.Parse(pixelLightCountInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetRealtimeReflectionProbes()
    {
        // Toggles write their isOn state directly; the refresh then sets isOn again from
        // QualitySettings.
        QualitySettings.realtimeReflectionProbes = realtimeReflectionProbesInput.isOn;
        StartCoroutine(InitEnum());
    }

    public void SetSoftParticles()
    {
        QualitySettings.softParticles = softParticlesInput.isOn;
        StartCoroutine(InitEnum());
    }

    public void SetSoftVegetation()
    {
        QualitySettings.softVegetation = softVegetationInput.isOn;
        StartCoroutine(InitEnum());
    }
}
