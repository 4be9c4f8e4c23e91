using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;

using UnityEngine;

namespace Assets.Scripts.SceneElements
{
    [CreateAssetMenu(menuName = "Data/Scene Element Reference")]
    public class SceneElementReference : DJScriptableObject, IActivatablePointer
    {
        public object Get(object requestor)
        {
            return SceneElements.Get(this);
        }
    }

}
