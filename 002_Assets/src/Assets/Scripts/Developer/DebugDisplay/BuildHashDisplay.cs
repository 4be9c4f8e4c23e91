namespace Assets.Scripts.Developer.DebugDisplay {

    using UnityEngine;

    public class BuildHashDisplay : FormatDisplay {

        void OnEnable() {
            // Refreshed on every enable; the value stays fixed for the running build.
            SetFormatText(Application.buildGUID);
        }
    }
}
