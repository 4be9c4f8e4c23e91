/*
 * Shows the visual object while the root's ShotQueueing reports an active queue and hides it when
 * the queue ends. It always starts hidden, and only locally owned entities on a network client
 * subscribe.
 */
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public class QueueDisplay : UI.Display
    {
        [SerializeField] private GameObject visual;

        private void OnStartQueue()
        {
            visual.SetActive(true);
        }

        private void OnEndQueue()
        {
            visual.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            OnEndQueue();
            if (!NetworkClient.active || !Root.GetComponent<Team>().Mine) return;

            var shotQueueing = Root.GetComponent<ShotQueueing>();
            // Roots without ShotQueueing keep the visual hidden.
            if (shotQueueing)
            {
                shotQueueing.OnStartQueue += OnStartQueue;
                shotQueueing.OnEndQueue += OnEndQueue;
            }
        }
    }
}
