/*
 * Fills star images on the end screen, on clients only. After the camera flip, the first N images
 * get the filled sprite, where N is the star count of this screen's team. It refreshes each time
 * StarManager reports a count update.
 */
using RalneVia;
using Assets.Scripts.Battles.Teams;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Scripts.Battles.StarSystem
{
    public class EndScreenStars : DJBehaviour
    {
        //Scene References
        #region Inspector Variables
        [SerializeField] private Image[] stars;
        [SerializeField] private TeamID myTeam;

        //Sprite References
        [Header("Sprite References")]
        [Space]
        [SerializeField] private Sprite filledStar;
        #endregion
        private StarManager starManager;
        //Methods
        //Unity Methods
        private void Start()
        {
            // On the server starManager stays null and nothing subscribes.
            if (NetworkServer.active)
                return;
            // StarManager must already be registered when Start runs.
            starManager = Singletons.Get<StarManager>();
            UpdateCurrentStars();
            starManager.OnUpdateStarCount += UpdateCurrentStars;
        }

        public void UpdateCurrentStars()
        {
            int teamStars = myTeam.CameraFlipped() == TeamID.TeamOne ? starManager.TeamOneCount : starManager.TeamTwoCount;
            for(int i = 0; i < stars.Length; i++)
            {
                // Images at or past the count are left as they are, not reset. For example, 2
                // stars with 3 images fills images 0 and 1.
                if(i < teamStars)
                    stars[i].sprite = filledStar;
            }
        }
    }
}
