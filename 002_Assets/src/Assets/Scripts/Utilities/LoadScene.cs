/*
 * Loads the inspector-assigned scene through DJSceneManager whenever its public Load method is
 * invoked.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities {
    public class LoadScene : DJBehaviour {
        [SerializeField]
        private SceneField scene;

        public void Load() {
            DJSceneManager.LoadScene(scene);
        }
    }
}
