/*
 * Test helper run from the "test" context menu: it splits a frame's sensors into branches by
 * address and logs each sensor's branch and slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public class hubBranchSort : MonoBehaviour
    {
        public Frame frame;
        public Branch[] Branches;
        [Serializable]
        public struct Branch
        {
            public MCU[] sensors;
        }
        void BranchesFromFrame(Frame frame) {
            List<MCU>[] branches = new List<MCU>[6];
            for (int i = 0; i < branches.Length; i++)
            {
                branches[i] = new List<MCU>();
            }
            for (int i = 0; i < frame.sensors.Length; i++)
            {
                byte addr = frame.sensors[i].addr;
                // Branch is addr / 32 and slot is addr % 32: 129 gives branch 4, slot 1, and 160
                // gives branch 5, slot 0. Addresses from 192 up would index past the six lists.
                int branch = Mathf.FloorToInt(addr/32);
                int index = addr % 32;
                branches[branch].Add(frame.sensors[i]);
                Debug.Log("Sensor "+ i+" be: "+branch+" #: "+index);
            }
            Branches = new Branch[branches.Length];

        }

        [ContextMenu("test")]
        void test()
        {
            BranchesFromFrame(frame);
        }

        void Start()
        {
            
        }

        void Update()
        {
            
        }
    }
}
