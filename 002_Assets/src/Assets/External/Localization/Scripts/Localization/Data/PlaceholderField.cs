/*
 * Serializable wrapper that pairs a placeholder asset with a typed value and raises OnChanged with
 * the value's text on each assignment. The two subclasses fix concrete types that Unity can
 * serialize.
 */
using System;
using UnityEngine;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    [Serializable]
    public class PlaceholderField<T>
    {
        [SerializeField] 
        private PlaceholderId placeholderId;

        private T value;

        public T Value
        {
            get { return value; }
            set
            {
                // Each assignment fires, even when the value is unchanged.
                this.value = value;
                OnChanged.Fire(this.value.ToString());
            }
        }
        
        public PlaceholderId PlaceholderId { get { return placeholderId; } }

        public RalneVia.Utils.DJEvent<string> OnChanged;
    }

    [Serializable]
    public class PlaceholderField_Int : PlaceholderField<int>
    {

    }

    [Serializable]
    public class PlaceHolderField_String : PlaceholderField<string>
    {

    }
}
