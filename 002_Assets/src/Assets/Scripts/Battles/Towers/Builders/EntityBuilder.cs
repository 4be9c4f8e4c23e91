/*
 * Runs one builder's round trip for a build command as a coroutine. The builder walks each frame
 * toward the command's end plus an offset, opens its capsule, lets the server place the entity,
 * waits, and walks back to the start. Clients play animation and sounds; on an active server those
 * steps are skipped and the audio sources are disabled. Stats must be assigned before Start runs,
 * since Start reads the speed stat and builds the wait used by StartBuilder.
 */
using System.Collections;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Utilities;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Towers.Builders
{
    public partial class EntityBuilder : DJBehaviour
    {
        [SerializeField]
        private float distanceBuffer;

        [SerializeField]
        private float timeToWait;

        [SerializeField]
        private Vector2 offset;

        [SerializeField]
        private BuilderRobotAnimation anim;

        [SerializeField]
        private Stat builderSpeedStat;

        public EmptyEvent OnArrive;
        public GameObjectEvent OnStartBuilder = new GameObjectEvent();
        public StatLoader Stats
        {
            private get;
            set;
        }
        public BuildCommand BuildCommand
        {
            get;
            private set;
        }
        private WaitForSeconds waitForBuild;

        private StatValue builderSpeed;

        [SerializeField]
        private AudioClip[] movementSounds;

        [SerializeField]
        private AudioClip stopingSound;

        [SerializeField]
        private AudioClip capsuleOpenSound;

        [SerializeField]
        private AudioSource capsuleSource;

        [SerializeField]
        private AudioSource movementSource;

        protected override void Awake()
        {
            base.Awake();

            // On a server, host included, no audio plays, so both sources are turned off.
            if (NetworkServer.active)
            {
                capsuleSource.enabled = false;
                movementSource.enabled = false;
            }
        }

        private void Start()
        {
            waitForBuild = new WaitForSeconds(timeToWait);
            builderSpeed = Stats.Get(builderSpeedStat, false);
        }

        /// <summary>
        /// Moves a builder to the end of the build command and places the entity,
        /// then returns the builder to the start
        /// </summary>
        public IEnumerator StartBuilder(BuildCommand command, TeamID team)
        {
            BuildCommand = command;

            OnStartBuilder.Invoke(command.Entity);

            // True only for a client whose local player is on the command's team; that selects the
            // friendly skin.
            bool isInActiveTeam = NetworkClient.active && team == Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            if (!NetworkServer.active)
            {
                anim.SetUp(isInActiveTeam);
            }

            FaceDirection(command.End);

            // Only the outward trip uses the offset; the return goes to Start exactly.
            Vector2 target = command.End + offset;

            PlayMovementSound();

            // Also ends early if the entity becomes null while the builder is travelling.
            while (command.Entity != null
                && transform.position.SqrDistance(target) > distanceBuffer.Sqr())
            {
                Move(target, builderSpeed.Value);
                yield return null;
            }

            OnArrive.Invoke();

            // Started as its own coroutine so the sound delay does not hold up placement.
            StartCoroutine(PlayCapsuleSounds());

            if (!NetworkServer.active)
            {
                anim.OpenCapsule();
                anim.QueueState("IdleLoop", true);
            }

            // Placement is server-only; on clients the dropper can be null, because EntityBuilders
            // creates client commands through its RPC with no dropper.
            if (NetworkServer.active && command.Entity != null)
                command.Dropper.PlaceEntity(command.Entity);

            if (command.Entity != null)
            {
                // The pause happens only while the entity still exists; otherwise the builder
                // heads back at once.
                yield return waitForBuild;
            }

            PlayMovementSound();

            if (!NetworkServer.active)
            {
                anim.SetAnimation("MoveStart");
                anim.QueueState("MoveLoop", true);
            }

            FaceDirection(command.Start);

            //Return back to original position
            while (transform.position.SqrDistance(command.Start) > distanceBuffer.Sqr())
            {
                Move(command.Start, builderSpeed.Value);
                yield return null;
            }
        }

        private IEnumerator PlayCapsuleSounds()
        {
            if (NetworkServer.active)
            {
                yield break;
            }

            capsuleSource.PlayOneShot(stopingSound);

            // Waits for the stop clip's length so the open clip follows it instead of overlapping.
            yield return new WaitForSeconds(stopingSound.length);

            capsuleSource.PlayOneShot(capsuleOpenSound);
        }

        private void PlayMovementSound()
        {
            if (NetworkServer.active)
            {
                return;
            }

            // Integer Random.Range excludes the upper bound, so with three clips the index is 0, 1
            // or 2.
            int randomIndex = Random.Range(0, movementSounds.Length);
            AudioClip clip = movementSounds[randomIndex];

            movementSource.PlayOneShot(clip);
        }

        private void Move(Vector2 target, float speed)
        {
            // MoveTowards never overshoots: each frame it moves at most speed × deltaTime and
            // lands exactly on target when closer than that.
            transform.position = Vector2.MoveTowards(transform.position,
                target,
                speed * Time.deltaTime);
        }

        private void FaceDirection(Vector2 target)
        {
            if (NetworkServer.active)
            {
                return;
            }

            Vector3 position = transform.position;
            // Flips when the builder is to the right of the target, that is, when it is about to
            // move left.
            anim.Flip(position.x > target.x);
        }
    }
}
