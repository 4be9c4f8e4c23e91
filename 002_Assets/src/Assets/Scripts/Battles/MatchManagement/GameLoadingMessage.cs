/*
 * Changes this object's localized text to the chosen game mode's loading message as soon as
 * GameModeSync reports the mode.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Battles.MatchManagement
{
    public class GameLoadingMessage : DJBehaviour
    {
        [ComponentRef]
        private LocalizedTextSetter loadingMessage;

        private GameModeSync gameModeSync;

        private void Start()
        {
            // GameModeSync has to be registered already when Start runs.
            gameModeSync = Singletons.Get<GameModeSync>();
            gameModeSync.OnGameModeDecided += SetMessage;
        }

        private void SetMessage(GameMode selectedGameMode)
        {
            loadingMessage.ContentId = selectedGameMode.LoadingMessageId;
        }
    }
}
