using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Evaluators;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Stands for the entity its tutorial registered under this id (the turret the player placed, say).
    /// </summary>
    public class TutorialRegistryObject : DJBehaviour, IGameObject
    {
        [SerializeField] private TutorialRegistryId entityId;

        public GameObject GameObject { get { return GetComponentInParent<TutorialComponent>().Registry[entityId]; } }
    }
}
