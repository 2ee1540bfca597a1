using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jalvorix;
using Jalvorix.Smartsuit;
using NorreNix;

/// <summary>
/// loader class for scenes and version.
/// </summary>
public class UI_Loader : MonoBehaviour
{
  [SerializeField] private StringReference _hubFirmwareStr;
  [SerializeField] private UIntReference _hubFirmware;
  [SerializeField] private StringReference _sensorFirmwareStr;
  [SerializeField] private UIntReference _sensorFirmware;
  [SerializeField] private GameObject mixpanelPrefab;

  public bool initializeMixpanel;

  public SceneField splash;

  [HideInInspector]
  public SceneField[] scenes;
  public SceneField[] extras;

  public bool loadInEditor;

  /// <summary>
  /// contains the progress first scene.
  /// this will be so small it is close enough to one that priorities will be what matters.
  /// </summary>
  public static float LoadingProgress;

  public FloatReference loadingProgressRef;

  public static UI_Loader I;

  /// <summary>
  /// Exact comparison works because the loop only ends on a value of at least 1, and the empty case
  /// sets exactly 1.
  /// </summary>
  public static bool FullyLoaded => LoadingProgress == 1;
  List<AsyncOperation> asyncs = new List<AsyncOperation>();

  void Awake()
  {
    //for to make sure no one steals my reference for themselves.
    I = this;
    //also one last version refresh for good measure - may not be necessary
    _hubFirmwareStr.Value = SmartsuitStudioVersion.SmartSuitFirmwareVesion.ToVersion().ToString();
    _hubFirmware.Value = SmartsuitStudioVersion.SmartSuitFirmwareVesion;
    _sensorFirmwareStr.Value = SmartsuitStudioVersion.FirmwareSensorVersion.ToVersion().ToString();
    _sensorFirmware.Value = SmartsuitStudioVersion.FirmwareSensorVersion;

    //set culture to EN. needed to properly parse nums from CSVs.
    var newCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();// first clone the desired culture. CurrentCulture is readonly, so you can not set the NumberDecimalSeparator on it
    newCulture.NumberFormat.NumberDecimalSeparator = "."; // then set the separator as you need
    CultureInfo.DefaultThreadCurrentCulture = newCulture; //also set it as default Culture. This value is used  to create new threads with the constructor Thread(ThreadStart) msdn  
  }

  void Update()
  {
    // Skip the first frame so other components finish their setup before the scene loads start.
    if (Time.frameCount <= 1)
    {
      return;
    }
    // In a player this always loads; in the editor it loads only when loadInEditor is set.
    if (loadInEditor && Application.isEditor || !Application.isEditor)
    {
      LoadALL();
      if (initializeMixpanel) Instantiate(mixpanelPrefab);
    }

    if (includeExtras)
    {
      // The suffix is appended once, because the component disables itself right after.
      SmartsuitStudioVersion.SuffixLabel += ExtraVersionSuffix;
    }
    // Disabling stops Update, so scenes are queued only once per enable.
    enabled = false;
  }

  /// <summary>
  /// include the extra scenes
  /// </summary>
  public bool includeExtras;

  /// <summary>
  /// extra appended to versions when we include most extras
  /// </summary>
  public string ExtraVersionSuffix = "Demo";

  /// <summary>
  /// load all scenes
  /// </summary>
  [ContextMenu("Load all Scenes in list")]
  public void LoadALL()
  {
    if (includeExtras)
    {
      // Build scenes first and extras after them, e.g. 3 scenes and 2 extras give a list of 5 with
      // the extras at 3 and 4.
      SceneField[] list = new SceneField[scenes.Length + extras.Length];
      for (int i = 0; i < scenes.Length; i++)
      {
        list[i] = scenes[i];
      }
      for (int i = 0; i < extras.Length; i++)
      {
        list[scenes.Length + i] = extras[i];
      }
      LoadScenes(list);
    }
    else
    {
      LoadScenes(scenes);
    }
  }

  /// <summary>
  /// load all scenes additively.
  /// </summary>
  /// <param name="scenelist"></param>
  void LoadScenes(SceneField[] scenelist)
  {
    StartCoroutine(LoadScenesEnum(scenelist));
  }

  IEnumerator LoadScenesEnum(SceneField[] scenelist)
  {
    Debug.Log("SceneManager scene count : " + SceneManager.sceneCount);
    Debug.Log("SceneManager scene count : " + SceneManager.sceneCountInBuildSettings);
    Debug.Log("Scenes in  ui loader : " + scenelist.Length);
    // Only the scenes in the passed list are loaded, in list order.
    for (int i = 0; i < scenelist.Length; i++)
    {
      Debug.Log("Loading scene: " + i);
      asyncs.Add(SceneManager.LoadSceneAsync(scenelist[i], LoadSceneMode.Additive));
    }

    // With an empty scene list nothing is queued, so progress is set to 1 at once
    // instead of averaging an empty list.
    if (asyncs.Count == 0)
    {
      LoadingProgress = 1;
      loadingProgressRef.Value = 1;
    }
    else
    {
      do
      {
        //wait a frame.
        yield return null;

        var sum = 0f;
        foreach (var async in asyncs)
        {
          sum += async.progress;
        }
        // Average over all pending loads, e.g. progress values 1, 0.5 and 0 give 0.5; the loop
        // ends only when every load reports 1.
        LoadingProgress = sum / asyncs.Count;
        loadingProgressRef.Value = LoadingProgress;
      } while (LoadingProgress < 1);
    }
  }
}
