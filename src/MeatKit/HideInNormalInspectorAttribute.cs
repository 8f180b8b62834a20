/*
 * Empty Unity property attribute that serves only as a marker on fields.
 */
using UnityEngine;

namespace MeatKit
{
    public class HideInNormalInspectorAttribute : PropertyAttribute
    {
    }
}
