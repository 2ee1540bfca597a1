using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class VariableTests
    {
        static StringVariable KeptVariable(string suffix)
        {
            var variable = ScriptableObject.CreateInstance<StringVariable>();
            Wire(variable, "_requiresInit", true);
            Wire(variable, "_persistInPlayerPrefs", true);
            Wire(variable, "_playerPrefsSuffix", suffix);
            Wire(variable, "_defaultValue", "none");
            return variable;
        }

        // GenericVariableInitializer sets its variables at Start; a kept variable raises OnChange
        // once per real change, stores the value under variable_<suffix>, and another asset with
        // that suffix reads it back in a later run.
        [Fact]
        public void InitializerSetsKeptVariableThatIsReadBackUnderItsKey()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-variables-" + Path.GetRandomFileName());
            Player.Reset();
            var city = KeptVariable("city");
            var changes = new List<string>();
            city.OnChange.AddListener(changes.Add);
            Assert.Equal("none", city.Value);

            var go = new GameObject("Initializer");
            go.SetActive(false);
            go.AddComponent<GenericVariableInitializer>().stringVariableInitializers =
                new[] { new StringVariableInitializer { variable = city, defaultValue = "Aarhus" } };
            go.SetActive(true);
            Player.Tick(0.02f);
            city.Value = "Aarhus";

            Assert.Equal(new[] { "Aarhus" }, changes);
            Assert.True(PlayerPrefs.HasKey("variable_city"));
            Assert.Equal("Aarhus", KeptVariable("city").Value);
            Assert.Equal("none", KeptVariable("country").Value);
        }

        // A stored value that cannot be read back gives the default instead of failing.
        [Fact]
        public void UnreadableStoredValueFallsBackToTheDefault()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-variables-" + Path.GetRandomFileName());
            Player.Reset();
            PlayerPrefs.SetString("variable_city", "not a stored variable");

            Assert.Equal("none", KeptVariable("city").Value);
        }

        // Values are validated before the change test: a clamped repeat raises nothing, unless
        // the variable is set to raise on every set.
        [Fact]
        public void OnChangeIsRaisedForRealChangesOfTheValidatedValue()
        {
            Player.Reset();
            var gain = ScriptableObject.CreateInstance<IntVariable>();
            Wire(gain, "_max", 10);
            var gains = new List<int>();
            gain.OnChange.AddListener(gains.Add);
            gain.Value = 50;
            gain.Value = 60;
            Assert.Equal(10, gain.Value);
            Assert.Equal(new[] { 10 }, gains);

            var command = ScriptableObject.CreateInstance<StringVariable>();
            Wire(command, "RaiseIfSameValue", true);
            var commands = new List<string>();
            command.OnChange.AddListener(commands.Add);
            command.Value = "record";
            command.Value = "record";
            Assert.Equal(new[] { "record", "record" }, commands);
        }

        // A setter asset writes its preset into a bool variable; ObjectsVisibilityByBool shows its
        // objects while the variable is true (or false, with inverseLogic), applied in LateUpdate.
        [Fact]
        public void SetterDrivesBoolVisibilityRule()
        {
            Player.Reset();
            var advanced = ScriptableObject.CreateInstance<BoolVariable>();
            var setter = ScriptableObject.CreateInstance<VariableSetterBool>();
            setter.variable = advanced;
            setter.value = true;
            var shown = new GameObject("Shown when on");
            var hidden = new GameObject("Hidden when on");
            var rules = new GameObject("Rules");
            foreach (var (target, inverse) in new[] { (shown, false), (hidden, true) })
            {
                var rule = rules.AddComponent<ObjectsVisibilityByBool>();
                rule.state = new BoolReference { useConstant = false, variable = advanced };
                rule.objects = new List<GameObject> { target };
                rule.inverseLogic = inverse;
            }

            Player.Tick(0.02f);
            Assert.False(shown.activeSelf);
            Assert.True(hidden.activeSelf);
            Assert.False(setter.IsTrue());

            setter.SetValue();
            Player.Tick(0.02f);
            Assert.True(setter.IsTrue());
            Assert.True(shown.activeSelf);
            Assert.False(hidden.activeSelf);
        }

        // A toggle button that is destroyed stops painting its image when its variable changes.
        [Fact]
        public void DestroyedToggleButtonNoLongerFollowsItsVariable()
        {
            Player.Reset();
            var recording = ScriptableObject.CreateInstance<BoolVariable>();
            var background = new GameObject("Background").AddComponent<Image>();
            var button = new GameObject("Record button").AddComponent<ToggleButtonBool>();
            button.variable = recording;
            button.bgImg = background;
            button.stateTrue.color = Color.red;
            button.stateFalse.color = Color.white;
            Player.Tick(0.02f);
            UnityEngine.Object.Destroy(button.gameObject);
            Player.Tick(0.02f);
            recording.Value = true;
            Assert.Equal(Color.white, background.color);
        }

        // A dropdown bound to an enum variable follows it while its list is closed. Picking an
        // option sets the variable and closes the list, so later changes show again.
        [Fact]
        public void BoundDropdownFollowsTheVariableAgainAfterAnOptionIsPicked()
        {
            Player.Reset();
            var go = new GameObject("Band", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform);
            var template = new GameObject("Template", typeof(RectTransform));
            template.transform.SetParent(go.transform);
            new GameObject("Item", typeof(RectTransform), typeof(Toggle)).transform.SetParent(template.transform);
            template.SetActive(false);
            var dropdown = go.AddComponent<StudioDropdown>();
            dropdown.template = (RectTransform)template.transform;
            var binding = go.AddComponent<VariableDropdownBehaviour>();
            var entries = ScriptableObject.CreateInstance<DropdownEntriesRsiBand>();
            foreach (HubConfiguration.RsiBand band in Enum.GetValues(typeof(HubConfiguration.RsiBand)))
                entries.entries.Add(new RsiBandEntry { display = band.ToString(), value = band });
            var variable = ScriptableObject.CreateInstance<RsiBandEnumVariable>();
            binding.entries = entries;
            binding.variable = variable;
            go.SetActive(true);
            Player.Tick(0.02f);

            dropdown.OnPointerClick(null);
            go.transform.Find("Dropdown List").GetComponentsInChildren<Toggle>()[1].isOn = true;
            Assert.Equal(HubConfiguration.RsiBand.RSI_BAND_5GHZ, variable.Value);

            variable.Value = HubConfiguration.RsiBand.RSI_DUAL_BAND;
            Player.Tick(0.02f);
            Assert.Equal(2, dropdown.value);
        }

        // Ending an edit of a bound float field with no number leaves the variable as it was, throws
        // nothing, and the field shows the variable again.
        [Fact]
        public void FloatFieldLeftEmptyKeepsTheVariable()
        {
            Player.Reset();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var threshold = ScriptableObject.CreateInstance<FloatVariable>();
            threshold.Value = 0.5f;
            var go = new GameObject("Threshold");
            go.SetActive(false);
            var field = go.AddComponent<InputField>();
            var binding = go.AddComponent<VariableFloatField>();
            binding.variable = threshold;
            binding.precision = 10;
            go.SetActive(true);
            Player.Tick(0.02f);
            Assert.Equal("5", field.text);

            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(go);
                Player.Tick(0.02f);
                field.text = "";
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                Player.Tick(0.02f);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Empty(errors);
            Assert.Equal(0.5f, threshold.Value);
            Assert.Equal("5", field.text);
        }
    }
}
