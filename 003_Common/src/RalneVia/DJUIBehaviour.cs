/*
 * UIBehaviour base carrying the same facilities as DJBehaviour: a lazily defaulted Singletons
 * container, a cached per-object logger with leveled helpers, and a substitute-based test mode.
 * StartTesting opens the substitute map, Substitute registers objects by interface, the
 * GetComponent overloads read only from the map while it exists, and EndTesting closes it. Awake
 * runs ComponentRef.SetComponentRefs to fill Ref-marked fields, and OnValidate logs missing
 * required components.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using RalneVia.SingletonSystem;
using System;
using System.Collections.Generic;
using RalneVia.DJLogging;

using Behaviour = UnityEngine.Behaviour; //To resolve Behaviour conflicts

namespace RalneVia
{
    public class DJUIBehaviour : UIBehaviour, IDJComponent
    {
        //2018-12-27 To avoid implementing IDJComponent on basically all classes, we mock instancing ourselves.
        /// <summary>
        /// Inject specified Singletons instance, used for components that should not use Singletons.MainInstance.
        /// </summary>
        Singletons singletons;
        /// <summary>
        /// Null outside test mode; once created by StartTesting, it is the only source for the
        /// GetComponent overloads.
        /// </summary>
        Dictionary<Type, object> subs;
        /// <summary>
        /// Assigned on the first read of Logger and reused from then on.
        /// </summary>
        LogReceiver logger;
        /// <summary>
        /// Relevant only if a component is unable to use Singletons.MainInstance which is the default. Use this to inject a Singletons instance.
        /// Normally this is provided via pseudo-zenject/DI cases like StateMachineState initialization. In other cases this is set to MainInstance.
        /// </summary>
        public Singletons Singletons { protected get { if (singletons == null) { singletons = Singletons.MainInstance; } return singletons; } set { singletons = value; } }

        /// <summary>
        /// Discards substitutes from any earlier test session.
        /// </summary>
        public void StartTesting() { subs = new Dictionary<Type, object>(); }
        public void EndTesting() { subs = null; }
        /// <summary>
        /// Registers an object as the component returned for each interface it implements while testing.
        /// </summary>
        public void Substitute(object obj)
        {
            // Needs StartTesting first, because subs is null before that. The object is registered
            // under each of its interfaces but not its class, and a later registration overwrites
            // an earlier one.
            foreach (Type iface in obj.GetType().GetInterfaces()) { subs[iface] = obj; }
        }

        /// <summary>
        /// Because this hides Unity's method, it applies only to calls typed as DJUIBehaviour.
        /// While testing, a type that was not substituted gives null even if a real component is
        /// attached.
        /// </summary>
        public new T GetComponent<T>() where T : class
        {
            if (subs != null)
            {
                object sub;
                subs.TryGetValue(typeof(T), out sub);
                return sub as T;
            }
            return base.GetComponent<T>();
        }
        /// <summary>
        /// Private and hiding, so SetComponentRefs, which uses a MonoBehaviour reference, goes
        /// through Unity's lookup instead.
        /// </summary>
        private new object GetComponent(Type type)
        {
            if (subs != null)
            {
                object sub;
                subs.TryGetValue(type, out sub);
                return sub;
            }
            return base.GetComponent(type);
        }

        protected LogReceiver Logger
        {
            get
            {
                if (logger == null)
                {
                    // A destroyed object compares equal to null under Unity's operator, and its
                    // gameObject is then unusable, so a fallback receiver is cached.
                    if (this == null) { logger = new FallbackLogReceiver(); }
                    else { logger = DJLog.AttachLogger(gameObject); }
                }
                return logger;
            }
        }

        /// <summary>
        /// Every helper here logs through Logger: the All forms use LogFormatter.LogAll, the Pairs
        /// forms use LogPairs, and the rest format the first argument with the remaining ones.
        /// </summary>
        public void LogInfoAll(params object[] logs) { Logger.Log(PL.Levels.Info, LogFormatter.LogAll(logs)); }
        public void LogInfoPairs(params object[] logs) { Logger.Log(PL.Levels.Info, LogFormatter.LogPairs(logs)); }
        public void LogInfo(object log, params object[] logs) { Logger.Log(PL.Levels.Info, LogFormatter.Format(log, logs)); }
        public void LogNoticeAll(params object[] logs) { Logger.Log(PL.Levels.Notice, LogFormatter.LogAll(logs)); }
        public void LogNoticePairs(params object[] logs) { Logger.Log(PL.Levels.Notice, LogFormatter.LogPairs(logs)); }
        public void LogNotice(object log, params object[] logs) { Logger.Log(PL.Levels.Notice, LogFormatter.Format(log, logs)); }
        public void LogDebugAll(params object[] logs) { Logger.Log(PL.Levels.Debug, LogFormatter.LogAll(logs)); }
        public void LogDebugPairs(params object[] logs) { Logger.Log(PL.Levels.Debug, LogFormatter.LogPairs(logs)); }
        public void LogDebug(object log, params object[] logs) { Logger.Log(PL.Levels.Debug, LogFormatter.Format(log, logs)); }
        public void LogTraceAll(params object[] logs) { Logger.Log(PL.Levels.Trace, LogFormatter.LogAll(logs)); }
        public void LogTracePairs(params object[] logs) { Logger.Log(PL.Levels.Trace, LogFormatter.LogPairs(logs)); }
        public void LogTrace(object log, params object[] logs) { Logger.Log(PL.Levels.Trace, LogFormatter.Format(log, logs)); }
        public void LogErrorAll(params object[] logs) { Logger.Log(PL.Levels.Error, LogFormatter.LogAll(logs)); }
        public void LogErrorPairs(params object[] logs) { Logger.Log(PL.Levels.Error, LogFormatter.LogPairs(logs)); }
        public void LogError(object log, params object[] logs) { Logger.Log(PL.Levels.Error, LogFormatter.Format(log, logs)); }
        public void LogWarningAll(params object[] logs) { Logger.Log(PL.Levels.Warn, LogFormatter.LogAll(logs)); }
        public void LogWarningPairs(params object[] logs) { Logger.Log(PL.Levels.Warn, LogFormatter.LogPairs(logs)); }
        public void LogWarning(object log, params object[] logs) { Logger.Log(PL.Levels.Warn, LogFormatter.Format(log, logs)); }
        public void Log(PL.Levels level, object log, params object[] logs) { Logger.Log(level, LogFormatter.Format(log, logs)); }
        /// <summary>
        /// Print and Assert go to DJLog directly, not through this object's Logger.
        /// </summary>
        public void Print(object log, params object[] logs) { DJLog.Print(log, logs); }
        public void Assert(bool assertion, string message = null) { DJLog.Assert(assertion, message); }
        public void Assert(bool assertion, object message, params object[] replace) { DJLog.Assert(assertion, message, replace); }

        /// <summary>
        /// Declared new, so it hides UIBehaviour's virtual Awake instead of overriding it, and the
        /// base version is not called from here. Subclasses override this method and must call
        /// base.Awake() to keep field assignment.
        /// </summary>
        protected new virtual void Awake()
        {
            ComponentRef.SetComponentRefs(this);
        }
        /// <summary>
        /// Also hides UIBehaviour's OnValidate without calling it; it only logs required components
        /// that are missing.
        /// </summary>
        protected new virtual void OnValidate()
        {
            ComponentRef.CheckComponentRefs(this);
        }
    }
}
