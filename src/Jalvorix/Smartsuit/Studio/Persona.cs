/*
 * Persona choices numbered 0 to 7, with SKELETON set apart at 128.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
/// <summary>
/// Personas
/// </summary>
public enum Persona {
    IZZY = 0,
    WINSTON = 1,
    FROG = 2,
    GUY = 3,
    DOTS = 4,
    MEDI = 5,
    MINIFIG = 6,
    ANDREEA = 7,
    SKELETON = 128,
}
}
