/*
 * Keeps a set of IP strings on the same first three octets as the address typed into the
 * InputField. Each text change that parses as an IP address rewrites every slave whose first three
 * bytes differ, and each rewritten slave keeps its own last byte.
 */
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
        // OnEnable runs before Start, so the field is fetched here as well before the listener is
        // attached.
        if (field == null)
        {
            field = this.GetComponentPerformance<InputField>();
        }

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
        if (!IPAddress.TryParse(ip, out IPAddress ip1)) return;
        var enteredBytes = ip1.GetAddressBytes();
        foreach (var s in slaves)
        {
            if (!IPAddress.TryParse(s.Value, out var ip2)) continue;
            var slaveBytes = ip2.GetAddressBytes();

            if (enteredBytes[2] != slaveBytes[2] || enteredBytes[1] != slaveBytes[1] || enteredBytes[0] != slaveBytes[0])
            {
                string prev = s.Value;
                // For example, typing a.b.c.x turns a slave p.q.r.7 into a.b.c.7.
                s.Value = $"{enteredBytes[0]}.{enteredBytes[1]}.{enteredBytes[2]}.{slaveBytes[3]}";
                Debug.Log($"Updating values from {prev} to {s.Value}", transform);
            }
        }
    }
}
