/*
 * Stores a new random suffix in PlayerPrefs under ResetSuffix and saves it before quitting, so the
 * value persists to the next launch.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Developer
{
    public class ResetPlayer : DJBehaviour
    {
        public const string ResetSuffix = "player-reset-devid-suffix";

        public void Reset()
        {
            PlayerPrefs.SetString(ResetSuffix, "-reset-" + System.Guid.NewGuid().ToString().Substring(0, 10));
            PlayerPrefs.Save();
            Application.Quit();
        }
    }
}
