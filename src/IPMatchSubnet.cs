using System.Linq;
using System.Net;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class IPMatchSubnet : MonoBehaviour
{
    public StringVariable[] slaves;

    InputField field;

    void Start()
    {
        field = this.GetComponentPerformance<InputField>();
    }

    void OnEnable()
    {
        if (field == null)
        {
            field = this.GetComponentPerformance<InputField>();
        }

        // The listener is added on enable and removed on disable so repeated enabling does not add
        // it twice.
        field.onValueChanged.AddListener(UpdateSlaves);
    }

    void OnDisable()
    {
        field.onValueChanged.RemoveListener(UpdateSlaves);
    }

    public void UpdateSlaves()
    {
        UpdateSlaves(field.text);
    }

    void UpdateSlaves(string ip)
    {
        // Text that is not a complete IP address is ignored, so partially typed input does not
        // change any value.
        if (!IPAddress.TryParse(ip, out IPAddress ip1)) return;
        var b1 = ip1.GetAddressBytes();
        foreach (var s in slaves)
        {
            if (!IPAddress.TryParse(s.Value, out var ip2)) continue;
            var b2 = ip2.GetAddressBytes();

            if (b1[2] != b2[2] || b1[1] != b2[1] || b1[0] != b2[0])
            {
                string prev = s.Value;
                s.Value = $"{b1[0]}.{b1[1]}.{b1[2]}.{b2[3]}";
                Debug.Log($"Updating values from {prev} to {s.Value}", transform);
            }
        }
    }
}
