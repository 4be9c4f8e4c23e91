/*
 * Debug overlay drawn with IMGUI. It shows each path of the AiPathsUser on the same object side by
 * side: the path index, the names of its first and last points, and each occupant with its
 * distance and ratio along the path. Own-team occupants are shown in green and all others in red.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.AI
{
    public class AiPathsDebugUI : DJBehaviour
    {
        [ComponentRef]
        private AiPathsUser user;

        private void OnGUI()
        {
            // Paths stays null until SetStartingPoints runs, so nothing is drawn before then.
            if (user.Paths == null)
            {
                return;
            }

            GUILayout.BeginHorizontal();
            for (int i = 0; i < user.Paths.Count; i++)
            {
                GUILayout.BeginVertical("Box");

                var path = user.Paths[i];

                GUI.color = Color.white;
                GUILayout.Label("Path " + i);
                GUILayout.Label("From " + path.Points[0].name + " to " + path.Points[path.Points.Count - 1].name);
                GUILayout.Label("---");

                foreach (var occupant in path.Occupants)
                {
                    GUI.color = occupant.Mine ? Color.green : Color.red;
                    // The "(Clone)" suffix of instantiated objects is stripped, and the ratio
                    // prints as a percentage with two decimals.
                    GUILayout.Label(occupant.Occupant.name.Replace("(Clone)", string.Empty) + ": " + occupant.DistanceFromShip.ToString("F2") + "m, " + occupant.RatioFromShip.ToString("P2"));
                }

                GUILayout.EndVertical();
                GUILayout.Space(10);
            }
            GUILayout.EndHorizontal();
        }
    }
}
