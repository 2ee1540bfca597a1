/*
 * Shows or hides its own GameObject, starting from a state set in Awake and switched by a hotkey
 * with optional Control, Shift and Alt. Visibility also depends on
 * SolutionSettingsManager.HasSpecialSetting for bindSetting, and EditorOnly blocks Toggle outside
 * the editor unless extras or a command-line argument lift it.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

public class ToggleElement:StudioBehavior
{
    private bool _togglestate;
    public bool startOn;
    public bool useControl = true;
    public bool useShift;
    public bool useAlt;
    public KeyCode toggleKey;
    public uint Group ;
    public bool extraModeExclusive;
    public bool EditorOnly = true;
    public string commandArgToEnable = "";
    public SolutionSettingsManager.Setting bindSetting = SolutionSettingsManager.Setting.no_setting;
    private ToggleElement _myMaster;
    private Vector3 _startpos;
    public int bindSettingDefaultState ;
    public bool debug;




    void Show(bool show)
    {
        gameObject.SetActive(show);
        if (debug)
            Debug.LogError("Showing: "+ show + ": "+transform.localPosition);
    }


    protected override void UpdateAnyway ()
    {
        // Control, Shift and Alt return true when their modifier is not required, so only required
        // modifiers are checked and extra ones are allowed.
        if(Input.GetKeyDown(toggleKey) && !KeyState.KeyEdit && Control() && Shift() && Alt() ) 
        {
            if (SolutionSettingsManager.HasSpecialSetting(bindSetting))
            {
                Toggle();
            }
            else
            {
                // Without the bound setting the hotkey always hides the element instead of
                // toggling it.
                _togglestate = false;
                Show(_togglestate);
            }

        }
    }


    public void Toggle()
    {
        if (EditorOnly && !Application.isEditor)
            return;

        _togglestate = !_togglestate;
        Show(_togglestate);
    }


    private bool Control()
    {
        return !useControl  || StudioInput.SpecialControl();
    }

    private bool Shift()
    {
        return !useShift || Input.GetButton("Shift");
    }

    private bool Alt()
    {
        return !useAlt || (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt));
    }

    public bool getToggleState()
    {
        return _togglestate;
    }

    void Awake()
    {
        _startpos = transform.localPosition;
        if (debug)
            Debug.LogError("StartPosition "+transform.localPosition);

        // UI_Loader.I is read only when extraModeExclusive is set, so only then must it exist by
        // Awake.
        if(extraModeExclusive && UI_Loader.I.includeExtras)
        {
            startOn = true;
            EditorOnly = false;
        }

        if (commandArgToEnable != "")
        {
            string[] args = System.Environment.GetCommandLineArgs();
            foreach (var a in args)
            {
                // Substring match: an argument of -devmode would also match a commandArgToEnable
                // of -dev.
                if (a.Contains(commandArgToEnable))
                {
                    startOn = true;
                    EditorOnly = false;
                }

            }
        }

        // Starting visible needs both startOn and the bound setting; Start then applies this
        // state.
        _togglestate = (startOn && SolutionSettingsManager.HasSpecialSetting(bindSetting));
    }

    void Start()
    {
        base.Start();

            Show(_togglestate);

    }




}
