/*
 * Empty shared base for theme assets such as ImageTheme and TextTheme.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomTheme : DJScriptableObject
    {
    }
}
