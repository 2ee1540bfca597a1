/*
 * Keeps a StudioDropdown in step with a StudioData list and turns the user's picks into settings.
 * The Data setter and Start both go through RebindDataSource, which fills the options from the
 * data, selects the index that a subclass reports through GetSelectedValue, and subscribes to the
 * data's change event so the options are rebuilt later. A pick passes through
 * ApplySettingInternal, which hands the index to the subclass's ApplySetting and then notifies the
 * configured actions and events.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(StudioDropdown))]
public abstract class DropdownData<T, D> : StudioBehavior, ITestable where D : StudioData
{
    [SerializeField]
    private StudioEvent _studioEventOnChange;
    [SerializeField]
    private UnityEventString _unityEventOnChange;

    public bool onValueChanged = true;
    public D data;
    protected StudioDropdown field;
    public bool maintainDataOnChange;
    public bool resetOnDataChange = true;
    public T setting;
    public GenericAction[] onChange;
    public string defaultValue;

    public D Data
    {
        set
        {
            // Returning on the same instance avoids removing and re-adding the same handler.
            // Rebinding writes field.value, so this setter relies on Start having fetched the
            // dropdown.
            if (data == value) return;
            UnBindDataSource();
            data = value;
            RebindDataSource();
        }
        protected get { return data; }
    }
    

    protected void Start()
    {
        base.Start();
        field = this.GetComponentPerformance<StudioDropdown>();
        // The initial selection is written before the listener is attached, so it does not run
        // ApplySettingInternal.
        RebindDataSource();
        if (onValueChanged)
        {
            field.onValueChanged.AddListener(ApplySettingInternal);
        }
    }

    void UnBindDataSource()
    {
        if (data)
        {
            data.OnDataChange -= Data_OnDataChange;
        }
    }

    void RebindDataSource()
    {
        if (data)
        {
            Data_OnDataChange();
            field.value = GetSelectedValue();
            data.OnDataChange += Data_OnDataChange;
        }
        else
        {
            field.value = 0;
        }
    }

    void Data_OnDataChange()
    {
        field.ClearOptions();
        var options = new List<Dropdown.OptionData>();
        for (int i = 0; i < data.Count; i++)
        {
            options.Add(new Dropdown.OptionData(data[i].AsValue()));
        }

        field.AddOptions(options);
        // There are three modes: keep the subclass's choice, jump back to the first entry, or only
        // clamp. For example, if the value is 4 and the data shrinks to 3 entries, the clamp sets
        // it to 2.
        if (maintainDataOnChange)
        {
            field.value = GetSelectedValue();
        }
        else if (resetOnDataChange)
        {
            field.value = 0;
        }
        else
        {
            if (field.value >= options.Count)
            {
                field.value = options.Count - 1;
            }
        }
    }

    protected abstract int GetSelectedValue();

    bool UseValue(IValuable value)
    {
        // True unless the value's type implements IUsable and reports UseMe as false.
        return !value.GetType().GetInterfaces().Contains(typeof(IUsable)) || ((IUsable) value).UseMe;
    }

    void ApplySettingInternal(int index)
    {
        ApplySetting(index);
        foreach (var action in onChange)
        {
            action.Execute();
        }

        if (_studioEventOnChange != null)
        {
            _studioEventOnChange.Raise();
        }

        _unityEventOnChange?.Invoke(GetSelectedValueAsString());
    }

    public abstract void ApplySetting(int index);

    protected virtual string GetSelectedValueAsString()
    {
        return "";
    }

    /// <summary>
    /// Passes only if every action passes; with no actions it passes.
    /// </summary>
    public bool UnityTest()
    {
        foreach (var action in onChange)
        {
            if (!action.UnityTest()) return false;
        }
        return true;
    }

    public string DebugUnityTest()
    {
        string log = "";
        foreach (var action in onChange)
        {
            log += action.DebugUnityTest();
        }
        return log;
    }
}
