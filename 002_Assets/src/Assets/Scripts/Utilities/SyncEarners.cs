/*
 * Tracks a float that grows each frame by the summed per-second rate of registered earners, can be
 * clamped to a range, and fires Unity events when the value, its delta or its rounded integer
 * changes. The server owns the earner list: Register, Destroy and PurgeEarners recompute Increment
 * and push value and rate to clients through RpcUpdate, which ends in ForceUpdate. Every instance
 * integrates the rate locally in Update, so clients keep moving between RPCs and are corrected
 * when the server resends, either on each integer change or every updateTime seconds, as
 * updateMethod selects. The earning flag, which pauses integration, is replicated as a synced
 * variable through OnSerialize and OnDeserialize.
 */
using RalneVia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
namespace Assets.Scripts.Utilities
{
    public class SyncEarners : DJNetworkBehaviour
    {

        /// <summary>
        /// Fired with the value rounded to the nearest integer, when that rounded value differs
        /// from the last one raised, and on every ForceUpdate.
        /// </summary>
        public IntEvent IntValueUpdate;
        public FloatEvent ValueUpdate;
        /// <summary>
        /// Receives the change actually applied: the clamped per-frame delta in Update, or the jump
        /// from the previous value in ForceUpdate.
        /// </summary>
        public FloatEvent ValueDeltaUpdate;
        protected int intValue;

        public float Value { get; private set; }
        /// <summary>
        /// Sum of all earners' per-second rates, rebuilt by UpdateEarners on the server; on clients
        /// it changes only through ForceUpdate.
        /// </summary>
        public float Increment { get; private set; }
        /// <summary>
        /// OverTime resends the state every updateTime seconds while the value is changing;
        /// PerIntUpdate resends whenever the rounded value changes.
        /// </summary>
        [SerializeField] private SyncEarners.UpdateMethod updateMethod;
        /// <summary>
        /// Set only by SetRange; until then min and max are ignored.
        /// </summary>
        private bool clamped;
        private float max;
        private float min;
        [SerializeField] private float updateTime = 5f;
        protected List<Earner> earners;
        /// <summary>
        /// Accumulates time toward updateTime while the value is changing; the remainder is kept
        /// after each resend.
        /// </summary>
        private float timer;

        [SyncVar]
        private bool earning;

        private static int kRpcRpcUpdate;

        private enum UpdateMethod
        {
            OverTime,
            PerIntUpdate
        }
        /// <summary>
        /// Handle for one rate contribution; callers keep it to remove the contribution later with
        /// Destroy. Permenant earners survive PurgeEarners.
        /// </summary>
        public class Earner
        {
            public float Value { get; private set; }
            public bool Permenant { get; private set; }
            public Earner(float perSecond, bool permenant)
            {
                this.Value = perSecond;
                this.Permenant = permenant;
            }
        }

        /// <summary>
        /// Turns clamping on from now on; the current value is not clamped here, Update does that
        /// on its next frame.
        /// </summary>
        public void SetRange(float newMin, float newMax)
        {
            this.max = newMax;
            this.min = newMin;
            this.clamped = true;
        }
        public float ClampToRange(float value)
        {
            if (!this.clamped)
            {
                return value;
            }
            return Mathf.Clamp(value, this.min, this.max);
        }
        /// <summary>
        /// On a client this only overwrites the local Value, with no events. On the server,
        /// forceUpdate false also stays silent; otherwise the value goes to clients when spawned
        /// and is applied locally through ForceUpdate, which raises all three events. Example: with
        /// range 0 to 10, SetValue(12) stores 10.
        /// </summary>
        public void SetValue(float value, bool forceUpdate = true)
        {
            if (this.clamped)
            {
                value = Mathf.Clamp(value, this.min, this.max);
            }
            if (!NetworkServer.active)
            {
                this.Value = value;
                return;
            }
            if (!forceUpdate)
            {
                this.Value = value;
                return;
            }
            if (this.Spawned)
            {
                this.RpcUpdate(value, Increment);
            }
            this.ForceUpdate(value, Increment);
        }
        /// <summary>
        /// Example: earners of 1.5 and 0.5 give an Increment of 2 per second. On the server the new
        /// rate is then pushed to clients and the events are raised locally.
        /// </summary>
        private void UpdateEarners()
        {
            float inc = 0f;
            foreach (Earner earner in earners)
            {
                inc += earner.Value;
            }
            Increment = inc;
            if (!NetworkServer.active)
            {
                return;
            }
            if (this.Spawned)
            {
                this.RpcUpdate(Value, Increment);
            }
            ForceUpdate(Value, Increment);
        }
        /// <summary>
        /// The earner is removed after time seconds by a coroutine on this component, then callback
        /// runs; destroying this component first cancels both.
        /// </summary>
        public void DestroyEarnerAfterTime(Earner earner, float time, Action callback = null)
        {
            StartCoroutine(StartDestroyEarnerAfterTime(earner, time, callback));
        }
        private IEnumerator StartDestroyEarnerAfterTime(Earner earner, float time, System.Action callback)
        {
            yield return new WaitForSeconds(time);
            if (earner != null)
            {
                // Resolves to this class's Destroy(Earner), which removes the earner from the list
                // and recomputes Increment.
                Destroy(earner);
            }
            if (callback != null)
            {
                callback();
            }
        }
        /// <summary>
        /// On a client this returns null and adds nothing. The returned handle is what Destroy and
        /// DestroyEarnerAfterTime expect.
        /// </summary>
        [ServerCallback]
        public Earner Register(float value, bool permenant = false)
        {
            if (!NetworkServer.active) { return default(Earner); }

            Earner earner = new Earner(value, permenant);
            earners.Add(earner);
            UpdateEarners();
            if (this.Spawned)
            {
                this.RpcUpdate(Value, Increment);
            }
            return earner;
        }
        public void Destroy(Earner earner)
        {
            earners.Remove(earner);
            UpdateEarners();
        }
        /// <summary>
        /// Rebuilds the list keeping only Permenant earners, then recomputes Increment from the
        /// survivors.
        /// </summary>
        public void PurgeEarners()
        {
            List<Earner> list = new List<Earner>();
            foreach (Earner earner in earners)
            {
                if (earner.Permenant)
                {
                    list.Add(earner);
                }
            }
            earners = list;
            UpdateEarners();
        }
        /// <summary>
        /// Starts with earning on and an empty list; the reconnect handler is attached once the
        /// PlayerSpawner singleton is available.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            earning = true;
            this.earners = new List<Earner>();
            base.Singletons.Depend<Battles.PlayerSpawner>(delegate (Battles.PlayerSpawner p)
            {
                p.OnPlayerReconnected += this.PlayerReconnected;
            });
        }
        private void OnDestroy()
        {
            // The handler is detached unless the app is closing, so later reconnects do not reach
            // a destroyed instance.
            if (!Battles.App.Closing)
            {
                base.Singletons.Depend<Battles.PlayerSpawner>(delegate (Battles.PlayerSpawner p)
                {
                    p.OnPlayerReconnected -= this.PlayerReconnected;
                });
            }
        }
        /// <summary>
        /// Resends the current value and rate so a reconnecting client catches up on the state it
        /// missed.
        /// </summary>
        private void PlayerReconnected(GameObject player)
        {
            RpcUpdate(Value, Increment);
        }
        /// <summary>
        /// Example: going from 3.2 to 5.6 sends 5.6 to ValueUpdate, 2.4 to ValueDeltaUpdate and 6
        /// to IntValueUpdate.
        /// </summary>
        private void ForceUpdate(float value, float inc)
        {
            float oldValue = Value;
            this.Value = value;
            this.Increment = inc;
            this.intValue = Mathf.RoundToInt(value);
            this.ValueUpdate.Invoke(Value);
            this.ValueDeltaUpdate.Invoke(value - oldValue);
            this.IntValueUpdate.Invoke(this.intValue);
        }
        [ClientRpc]
        private void RpcUpdate(float value, float inc)
        {
            ForceUpdate(value, inc);
        }
        public void SetEarning(bool earning)
        {
            this.earning = earning;
        }
        /// <summary>
        /// Example: Value 9, max 9.5, Increment 2, deltaTime 0.5: Value goes to 10, is clamped to
        /// 9.5, and changedValue drops from 1 to the 0.5 really applied. Changes under 0.0001 raise
        /// no events.
        /// </summary>
        protected void Update()
        {
            float changedValue = this.Increment * Time.deltaTime;
            if (this.earning)
            {
                this.Value += changedValue;
            }
            float value = this.Value;
            if (this.clamped)
            {
                this.Value = Mathf.Clamp(this.Value, this.min, this.max);
            }
            if (Math.Abs(value - this.Value) > 0.0001f)
            {
                changedValue -= value - this.Value;
            }
            if (Math.Abs(changedValue) > 0.0001f)
            {
                this.ValueUpdate.Invoke(this.Value);
                this.ValueDeltaUpdate.Invoke(changedValue);
            }
            // Integer crossings raise IntValueUpdate on every instance, but only the server with
            // PerIntUpdate resends to clients.
            if (Mathf.RoundToInt(this.Value) != this.intValue)
            {
                this.intValue = Mathf.RoundToInt(this.Value);
                this.IntValueUpdate.Invoke(this.intValue);
                if (NetworkServer.active && this.updateMethod == SyncEarners.UpdateMethod.PerIntUpdate && this.Spawned)
                {
                    this.RpcUpdate(Value, Increment);
                }
            }
            // The timer advances only on server frames where the value moved, so a stalled, paused
            // or clamped value sends no periodic updates.
            if (NetworkServer.active && this.updateMethod == SyncEarners.UpdateMethod.OverTime && Math.Abs(changedValue) > 0.0001f)
            {
                this.timer += Time.deltaTime;
                if (this.timer >= this.updateTime)
                {
                    // Subtracting rather than zeroing keeps the overshoot, so resends hold a
                    // steady period on average.
                    this.timer -= this.updateTime;
                    if (this.Spawned)
                    {
                        this.RpcUpdate(Value, Increment);
                    }
                }
            }
        }



        /// <summary>
        /// Writes an RpcUpdate call as header, message type, hash key, network id, then value and
        /// inc; InvokeRpcRpcUpdate reads the two floats back in that order.
        /// </summary>
        public void CallRpcUpdate(float value, float inc)
        {
            if (!NetworkServer.active)
            {
                UnityEngine.Debug.LogError("RPC Function RpcUpdate called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write(MsgType.Rpc);
            networkWriter.WritePackedUInt32((uint)SyncEarners.kRpcRpcUpdate);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(value);
            networkWriter.Write(inc);
            base.SendRPCInternal(networkWriter, 0, "RpcUpdate");
        }

        protected static void InvokeRpcRpcUpdate(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                UnityEngine.Debug.LogError("RPC RpcUpdate called on server.");
                return;
            }
            ((SyncEarners)obj).RpcUpdate(reader.ReadSingle(), reader.ReadSingle());
        }

        /// <summary>
        /// Registers InvokeRpcRpcUpdate under the kRpcRpcUpdate key so incoming RpcUpdate messages
        /// for this type reach it.
        /// </summary>
        static SyncEarners()
        {
            SyncEarners.kRpcRpcUpdate = -1829513326;
            NetworkBehaviour.RegisterRpcDelegate(typeof(SyncEarners), SyncEarners.kRpcRpcUpdate, new NetworkBehaviour.CmdDelegate(SyncEarners.InvokeRpcRpcUpdate));
            NetworkCRC.RegisterBehaviour("SyncEarners", 0);
        }

        /// <summary>
        /// Setting through this property marks dirty bit 1, so the next OnSerialize includes
        /// earning.
        /// </summary>
        public bool Networkearning
        {
            get
            {
                return this.earning;
            }
            set
            {
                base.SetSyncVar<bool>(value, ref this.earning, 1u);
            }
        }
        /// <summary>
        /// A full write sends only the earning flag; a delta write sends the dirty-bit mask first
        /// and earning only when bit 1 is set. Returns true when earning was written or the base
        /// wrote something.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result = base.OnSerialize(writer, forceAll);
            if (forceAll)
            {
                writer.Write(this.earning);
                return true;
            }
            bool wroteDirtyBits = false;
            if ((base.syncVarDirtyBits & 1u) != 0u)
            {
                if (!wroteDirtyBits)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    wroteDirtyBits = true;
                }
                writer.Write(this.earning);
            }
            if (!wroteDirtyBits)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            return wroteDirtyBits || result;
        }

        /// <summary>
        /// Mirrors OnSerialize: initial state reads the flag directly, otherwise the mask comes
        /// first and the flag only when bit 1 is set.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            if (initialState)
            {
                this.earning = reader.ReadBoolean();
                return;
            }
            int dirtyBits = (int)reader.ReadPackedUInt32();
            if ((dirtyBits & 1) != 0)
            {
                this.earning = reader.ReadBoolean();
            }
        }
    }
}
