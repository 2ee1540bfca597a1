using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// Translates v1 command codes for v2 hubs. A v2 code carries its v1 byte in its third byte
    /// (0x401500 is SYS_RESET, 0x40), so the table pairs each v1 code with the v2 code holding it.
    /// </summary>
    public static class SuitCommandTool
    {
        public static readonly Dictionary<SmartsuitCommandMSG, SmartsuitCommand2MSG> v1tov2 = Build();

        static Dictionary<SmartsuitCommandMSG, SmartsuitCommand2MSG> Build()
        {
            var table = new Dictionary<SmartsuitCommandMSG, SmartsuitCommand2MSG>();
            var v1 = new HashSet<int>();
            foreach (SmartsuitCommandMSG c in Enum.GetValues(typeof(SmartsuitCommandMSG)))
            {
                v1.Add((int)c);
            }
            foreach (SmartsuitCommand2MSG c2 in Enum.GetValues(typeof(SmartsuitCommand2MSG)))
            {
                int top = ((int)c2 >> 16) & 0xFF;
                if (v1.Contains(top) && !table.ContainsKey((SmartsuitCommandMSG)top))
                {
                    table[(SmartsuitCommandMSG)top] = c2;
                }
            }
            return table;
        }
    }
}
