/*
 * Chooses what the info screen shows, based on platform and OS version. Awake reads the leading
 * integer after the dash in the OS string. It sets showUniWeb when that integer is at least 21 on
 * Android or at least 9 on iOS; other platforms keep it false and use the PC message. The
 * alternative screen gets the platform's message and is active only when no web view will be
 * shown. Awake runs before OnEnable, so the flag is ready when OnEnable adds a UniWebView that
 * loads urlOnStart; OnDisable destroys that view again.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using System;
using UnityEngine;

namespace Assets.Scripts.Metagame.InfoScreen
{
    public partial class InfoScreenStarter : DJBehaviour
    {
        private const int MinAndroidVersion = 21; // Lollipop
        private const int MinIosVersion = 9;

        [SerializeField]
        private ContentId iosMessage;

        [SerializeField]
        private ContentId androidMessage;

        [SerializeField]
        private ContentId pcMessage;

        [SerializeField]
        private string urlOnStart;

        [SerializeField]
        private GameObject alternativeScreen;

        [SerializeField]
        private GameObject webViewObject;

        UniWebView webView;

        bool showUniWeb;

        public void OnButtonClick()
        {
            // Opens urlOnStart through Application.OpenURL instead of the embedded view.
            Application.OpenURL(urlOnStart);
        }

        protected override void Awake()
        {
            var text = pcMessage;

            var TokenizedInfo = SystemInfo.operatingSystem;
            LogInfo(SystemInfo.operatingSystem);
            var osSplitup = TokenizedInfo.Split('-'); // os family '-' os string // Android OS-5.1.1 'API-{int}' // iOS iOS-12.4.9
            Assert(osSplitup.Length == 2);

            var os = osSplitup.Length > 1 ? osSplitup[1] : String.Empty;

            string intVersion = String.Empty;
            // Keeps only the leading digits: "12.4.9" yields "12". If the text is empty or starts
            // with a non-digit, intVersion stays empty, TryParse fails and osVersion is 0, which
            // is below both minimums.
            for (int i = 0; i < os.Length; i++)
            {
                char ch = os[i];
                if (Char.IsDigit(ch))
                    intVersion += ch;
                else
                    break;
            }

            int osVersion;
            Int32.TryParse(intVersion, out osVersion);

            LogInfo("Android SDK level: '%'", osVersion);

            if (Application.platform == RuntimePlatform.Android)
            {
                showUniWeb = Mathf.FloorToInt(osVersion) >= MinAndroidVersion;
                text = androidMessage;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                showUniWeb = Mathf.FloorToInt(osVersion) >= MinIosVersion;
                text = iosMessage;
            }

            {
                alternativeScreen.GetComponentInChildren<Assets.External.Localization.Scripts.Localization.Components.LocalizedTextSetter>().ContentId = text;
                alternativeScreen.SetActive(!showUniWeb);
            }
        }

        private void OnEnable()
        {
            if (showUniWeb)
            {
                // A new component is added on each enable and paired with the Destroy in
                // OnDisable.
                webView = webViewObject.AddComponent<UniWebView>();
                webView.ReferenceRectTransform = (RectTransform)transform;
                webView.Load(urlOnStart, false);
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            }
        }

        private void OnDisable()
        {
            if (showUniWeb)
            {
                Destroy(webView);
                webView = null;
            }
        }
    }
}
