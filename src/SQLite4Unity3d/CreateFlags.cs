using System;
using UnityEngine;

namespace SQLite4Unity3d {
    /// <summary>
    /// Combine with bitwise or; AllImplicit equals 3, and adding AutoIncPK gives 7.
    /// </summary>
    [Flags]
    public enum CreateFlags {
        None = 0,
        ImplicitPK = 1, // create a primary key for field in target class
        ImplicitIndex = 1 << 1, // create an index for fields in target class that end in Id
        AllImplicit = ImplicitPK | ImplicitIndex, // do both above
        AutoIncPK = 1 << 2 // force PK field to be auto inc
    };
}
