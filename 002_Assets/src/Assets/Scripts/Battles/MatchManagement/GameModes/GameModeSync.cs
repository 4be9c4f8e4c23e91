/*
 * Holds the battle's single game-mode choice. The first instance registers itself as a singleton
 * and any later copy destroys its GameObject. Set looks up a mode by Id among the serialized
 * modes, stores it and fires OnGameModeDecided for listeners such as the loading message.
 */
using System.Linq;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.MatchManagement.GameModes
{
    public class GameModeSync : DJBehaviour, Singleton
    {
        [SerializeField]
        private GameMode[] gameModes;

        [SerializeField]
        private GameMode tutorialMode;

        public GameMode GameMode { get; private set; }
        public OneTimeEvent<GameMode> OnGameModeDecided = new OneTimeEvent<GameMode>();

        protected override void Awake()
        {
            base.Awake();
            if (Singletons.IsRegistered<GameModeSync>())
            {
                Destroy(gameObject);
                return;
            }

            Singletons.Register<GameModeSync>(this);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                if (Singletons.TryGet<GameModeSync>() == this)
                {
                    Singletons.Remove<GameModeSync>();
                }
            }
        }

        public void Set(string id)
        {
            // An unknown id leaves GameMode null and fails the assert; with duplicate ids the
            // first entry wins.
            GameMode = gameModes.FirstOrDefault(g => g.Id == id);
            Assert(GameMode != null, "'%' is not a valid game mode!", id);

            OnGameModeDecided.Fire(GameMode);
        }

        public void SetGameMode(GameMode id)
        {
            // Resolves through the Id, so the passed asset has effect only if an entry in
            // gameModes has the same Id.
            Set(id.Id);
        }

        public bool IsTutorial()
        {
            // Reference comparison, and GameMode is null before Set, so this is true then only if
            // tutorialMode is also unset.
            return GameMode == tutorialMode;
        }
    }
}
