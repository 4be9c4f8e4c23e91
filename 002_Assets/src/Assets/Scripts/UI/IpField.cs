/*
 * Persists an IP address text field and an override toggle in PlayerPrefs, writing each change as
 * it happens and restoring both controls from the stored values when the component wakes.
 */
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class IpField : DJBehaviour
    {
        public const string IpKey = "ip-address-connection";
        public const string UseIpOverrideKey = "use-ip-override";
        
        [SerializeField] private Toggle toggle;
        [ComponentRef] private TMP_InputField input;

        private void TextChanged(string value)
        {
            PlayerPrefs.SetString(IpKey, value);
        }

        private void ToggleChanged(bool value)
        {
            // Stored as 1 or -1 rather than 0, and read back in Awake as true only when above
            // zero.
            PlayerPrefs.SetInt(UseIpOverrideKey, value ? 1 : -1);
        }

        protected override void Awake()
        {
            base.Awake();

            // Seeds defaults so the reads below always find a key: an empty address and the
            // override off.
            if (!PlayerPrefs.HasKey(IpKey))
            {
                PlayerPrefs.SetString(IpKey, string.Empty);
            }
            
            if (!PlayerPrefs.HasKey(UseIpOverrideKey))
            {
                PlayerPrefs.SetInt(UseIpOverrideKey, -1);
            }
            
            input.onValueChanged.AddListener(TextChanged);
            toggle.onValueChanged.AddListener(ToggleChanged);
            
            var ip = PlayerPrefs.GetString(IpKey);
            var useIpOverride = PlayerPrefs.GetInt(UseIpOverrideKey) > 0;
            
            // Listeners are attached before the controls are set, so setting text and isOn may
            // fire them again; they only rewrite the same stored values.
            TextChanged(ip);
            ToggleChanged(useIpOverride);

            input.text = ip;
            toggle.isOn = useIpOverride;
        }
    }
}
