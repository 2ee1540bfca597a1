/*
 * Inspector-creatable asset that passes when a bool license feature equals the configured value.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "LicenseBoolComparator.asset", menuName = "Studio/Comparers/License Generic Bool")]
    public class CompareLicenseGenericBool : CompareLicenseGeneric<bool>
    {
    }
}
