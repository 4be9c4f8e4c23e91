/*
 * Sets the animator's team flag after flipping the team for the camera. A flipped TeamOne sets
 * "teamOne"; any other team sets "teamTwo".
 */
using RalneVia;
using UnityEngine;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.StarSystem
{
    public class AnimatedStar : DJBehaviour
    {
        //Variables
        [ComponentRef] private Animator anim;

        //Methods
        public void Init(TeamID teamToUpdate)
        {
            teamToUpdate = teamToUpdate.CameraFlipped();
            if (teamToUpdate == TeamID.TeamOne)
                anim.SetBool("teamOne", true);
            else
                anim.SetBool("teamTwo", true);
        }
    }
}
