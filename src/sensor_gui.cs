/*
 * Shows an immediate-mode panel for a PhysActorPuppet. It has one five-character field per
 * SensorMap entry, labelled with the matching Limp name, sliders for SpaceRoll.y and
 * UseRoationSamples, and save and load buttons that store entries in PlayerPrefs keyed by Limp
 * name.
 */
using static Puppet;
using UnityEngine;

public class sensor_gui : MonoBehaviour {

    public PhysActorPuppet actorpuppet;
    public float setSpaceRoll = -115;


    void Start() {
        if(!actorpuppet) actorpuppet = GetComponent<PhysActorPuppet>();
        actorpuppet.SpaceRoll.y = setSpaceRoll;
        // Loading runs after the roll is set and restores only the sensor map.
        load();
    }
    void SensorGUI() {
        for(int i =0; i < actorpuppet.SensorMap.Length; i++) {
            
            GUILayout.BeginHorizontal();
            actorpuppet.SensorMap[i] = GUILayout.TextField( actorpuppet.SensorMap[i] , 5  , GUILayout.Width(40));
            
            // The label relies on SensorMap order matching Limp. An index with no enum member is
            // shown as its number.
            GUILayout.Label( ( (Limp) i).ToString());
            GUILayout.EndHorizontal();
        }
    }

    void saveload(bool load = false)
    {
        for(int i = 0; i < actorpuppet.SensorMap.Length; i++)
        {
            var str = ((Limp)i).ToString();
            if (load)
                actorpuppet.SensorMap[i] = PlayerPrefs.GetString(str, actorpuppet.SensorMap[i]);
            else
                PlayerPrefs.SetString(str, actorpuppet.SensorMap[i]);
        }
    }

    public void save()
    {
        saveload();
    }
    public void load()
    {
        saveload(true);
    }

    private void OnGUI() {
        SensorGUI();
        actorpuppet.SpaceRoll.y = (GUILayout.HorizontalSlider( actorpuppet.SpaceRoll.y , -180 , 180 ));
        // The slider's float is rounded, so the value stays a whole number from 0 to 15.
        actorpuppet.UseRoationSamples = Mathf.RoundToInt( GUILayout.HorizontalSlider( actorpuppet.UseRoationSamples , 0 , 15  ));

        if (GUILayout.Button("save"))
        {
            save();
        }
        if (GUILayout.Button("load"))
        {
            load();
        }
    }


}
