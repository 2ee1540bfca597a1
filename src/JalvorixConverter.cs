using UnityEngine;

public class JalvorixConverter : MonoBehaviour
{
    public uint value;
    // Update is called once per frame
    void Update()
    {
        // GetBytes follows the machine byte order, so on little-endian hardware the lowest byte
        // prints first.
        byte[] four_bytes = System.BitConverter.GetBytes(value);
        Debug.Log(four_bytes[0] + "." + four_bytes[1] + "." + four_bytes[2] + "." + four_bytes[3]);
    }
}
