/*
 * Toggleable panel that collects a participant's name, email, height, foot length, shoe flag and
 * color. On OK, if validation passes, it creates a folder named after the participant, applies a
 * body profile to the first live actor, writes info.txt into that folder, then hides. The order
 * matters because SetUpInformation writes to the path that SetUpDirectory stores in
 * currentDirectory.
 */
using Jalvorix;
using NorreNix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MocapChallengePanel : StudioPanel
{
    public InputField emailField;
    public InputField nameField;
    public InputField heightField;
    public ColorField colorField;
    public InputField footField;
    public StudioToggle shoeField;

    public SolutionReference currentSolution;
    public StringReference currentDirectory;

    public KeyCode keycode;

    void Start()
    {
        base.Start();
        HidePanel();
    }

    public void PressOK()
    {
        Debug.Log("Pressing ok");
        if (Validates())
        {
            SetUpDirectory();
            SetUpProfile();
            SetUpInformation();
            HidePanel();
        }
    }
    
    public override void ShowPanel()
    {
        base.ShowPanel();
        nameField.text = "";
        emailField.text = "";
        heightField.text = "";
        footField.text = "";
        footField.text = "";
        shoeField.Toggle.isOn = false;
    }

    /// <summary>
    /// Requires at least one live actor whose first entry is recordable, non-empty name, email,
    /// height and foot fields, and height and foot text that parse as floats; the color and shoe
    /// toggle are not checked.
    /// </summary>
    private bool Validates()
    {
        return ActorsManager.I.liveActors.Count > 0 && ActorsManager.I.liveActors[0].Recordable &&
            !string.IsNullOrEmpty(nameField.text) && !string.IsNullOrEmpty(emailField.text) &&
            !string.IsNullOrEmpty(heightField.text) && !string.IsNullOrEmpty(footField.text) &&
            float.TryParse(heightField.text, out _) && float.TryParse(footField.text, out _);
    }

    private void SetUpProfile()
    {
        var email = emailField.text;
        var name = nameField.text;
        // float.Parse uses the current culture and throws on non-numeric text, which Validates
        // rejects beforehand with the same culture.
        float height = float.Parse(heightField.text);
        float footLength = float.Parse(footField.text);

        // Starts from the default body model, so every dimension except height, foot length and
        // color keeps its default value.
        var f = BodyModel.Default();
        f.setHeight(height);
        f.FootLength = footLength;
        f._Color = colorField.value;

        BodyDimensionsPanel.ApplyBodyDimensions(ActorsManager.I.liveActors[0], f);
    }

    private void SetUpDirectory()
    {
        var newName = nameField.text;
        // The new folder goes under the first explorer row, with spaces replaced, so "Ann Lee"
        // becomes "Ann_Lee".
        var row = ExplorerPanel.I.CreateTempFolder(ExplorerRow.rows[0], newName.Replace(' ', '_'));
        row.isTemp = false;
        Directory.CreateDirectory(row.fullpath);
        ExplorerPanel.I.SortRows();

        currentDirectory.Value = row.fullpath;
    }

    private void SetUpInformation()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append($"Name:{nameField.text}\n");
        builder.Append($"Email:{emailField.text}\n");
        builder.Append($"Height:{heightField.text}\n");
        builder.Append($"Foot:{footField.text}\n");
        builder.Append($"Shoe:{shoeField.Toggle.isOn}\n");
        // Unity's Color formatting writes the value in a form like RGBA(1.000, 0.000, 0.000,
        // 1.000).
        builder.Append($"Color:{colorField.value}");
        File.WriteAllText(CrossPlatform.Path(currentDirectory.Value, "info.txt"), builder.ToString());
    }

    protected override void UpdateAnyway()
    {
        base.UpdateAnyway();
        // The key only toggles visibility while StudioInput.SpecialControl() returns true.
        if (StudioInput.SpecialControl() && Input.GetKeyDown(keycode))
        {
            if (gameObject.activeSelf)
            {
                HidePanel();
            }
            else
            {
                ShowPanel();
            }
        }
    }
}
