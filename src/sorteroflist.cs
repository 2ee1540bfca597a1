using System;
using System.Collections.Generic;
using UnityEngine;

public class sorteroflist : MonoBehaviour
{
    [Serializable]
    public class dude : IComparable<dude>
    {
        public string name;

        /// <summary>
        /// Orders by name; a null other sorts first, while a null name in this object throws.
        /// </summary>
        public int CompareTo(dude comparePart)
        {
            // A null value means that this object is greater.
            if (comparePart == null)
                return 1;

            else
                return this.name.CompareTo(comparePart.name);
        }
    }
    public List<dude> dudes;
    public string fnaah;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Sorts every frame, so the inspector list is kept in name order while edited.
        dudes.Sort();
    }
}
