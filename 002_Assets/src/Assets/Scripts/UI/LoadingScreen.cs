/*
 * Runs one loading process at a time on a fading overlay. StartLoadingScreen records the process's
 * tasks, resets the bar and fades in; each CompleteTask removes one task, logs its duration if
 * StartTimer was called for it, and recomputes progress as the completed fraction, which Update
 * eases the bar toward each frame. The description shows the first still-pending task's localized
 * text. When the last task finishes the overlay fades out, OnProcessComplete is raised with the
 * process, and the task list is empty again, ready for the next StartLoadingScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Loading;
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI
{
    public partial class LoadingScreen : DJBehaviour, Singleton
    {
        /// <summary>
        /// A value type, so changes made to a copy read from the list must be written back, as
        /// CompleteTask does. A StartTime of -1 marks a task that finished with no timer started.
        /// </summary>
        private struct LoadingTimer
        {
            public LoadingTaskId TaskId;
            public float StartTime;
            public float EndTime;

            public LoadingTimer(LoadingTaskId taskId, float startTime)
            {
                TaskId = taskId;
                StartTime = startTime;
                EndTime = 0.0f;
            }
        }
        
        [ComponentRef] private CanvasGroup canvasGroup;
        [SerializeField] private LocalizedTextSetter loadingTitle;
        [SerializeField] private LocalizedTextSetter loadingDescription;
        [SerializeField] private LocalizedTextSetter loadingTips;
        [SerializeField] private Image loadingBar;
        [SerializeField] private GameObject loadingBarRoot;
        [SerializeField] private float loadingBarSpeed;
        [SerializeField] private float fadeSpeed;
        [SerializeField] private ContentId doneContentId;
        [SerializeField] private ContentId defaultTitleContentId;
        [SerializeField] private ContentId[] tips;

        /// <summary>
        /// Number of tasks when the process started, the denominator for progress.
        /// </summary>
        private int taskCount;
        /// <summary>
        /// Target bar fill from 0 to 1; the bar's x scale eases toward it in Update.
        /// </summary>
        private float progress;
        /// <summary>
        /// Read each frame by the fade coroutines, so a later Show or Hide ends the loop of the one
        /// already running.
        /// </summary>
        private bool showing;

        /// <summary>
        /// Task to description text; ReplaceContentIdForTask can swap an entry while the task is
        /// pending.
        /// </summary>
        private Dictionary<LoadingTaskId, ContentId> taskLocalizations = new Dictionary<LoadingTaskId, ContentId>();
        /// <summary>
        /// Pending tasks in process order; empty means no process is running.
        /// </summary>
        private List<LoadingTaskId> tasks = new List<LoadingTaskId>();
        private LoadingProcessData process;
        /// <summary>
        /// Cleared at each StartLoadingScreen and kept until then, so the summary at the end covers
        /// the whole process.
        /// </summary>
        private List<LoadingTimer> timers = new List<LoadingTimer>();
        
        public event Action<LoadingProcessData> OnProcessComplete;
        public EmptyEvent OnUpdateLoadingBar = new EmptyEvent();

        /// <summary>
        /// When false, SetTitle and StartLoadingScreen leave the title alone; ClearTitle still
        /// clears it.
        /// </summary>
        [SerializeField] private bool showTitle;
        public bool ShowTitle
        {
            get
            {
                return showTitle;
            }
            set
            {
                showTitle = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }

        private void OnDestroy()
        {
            if (App.Closing)
            {
                return;
            }
            
            Singletons.Remove<LoadingScreen>();
        }

        public void SetTitle(ContentId title)
        {
            if (!showTitle)
            {
                return;
            }
            
            loadingTitle.ContentId = title;
        }

        public void ClearTitle()
        {
            loadingTitle.ContentId = ContentId.Empty;
        }

        public void ReplaceContentIdForTask(LoadingTaskId taskId, ContentId contentId)
        {
            Assert(taskId != null, "taskId was null.");
            Assert(contentId != null, "contentId was null.");
            // Only tasks registered by StartLoadingScreen have a localization to replace; the
            // description is refreshed at once in case this is the current task.
            Assert(taskLocalizations.ContainsKey(taskId), "Tried to replace a localization for '%' with '%', but '%' wasn't in the current loading process.", taskId.name, contentId.name, taskId.name);

            taskLocalizations[taskId] = contentId;
            UpdateBar();
        }

        public void StartLoadingScreen(LoadingProcessData processData, Action onOpen = null)
        {
            Assert(processData != null, "Called StartLoadingScreen() with a null LoadingProcessData.");
            // A second process may start only after every task of the current one has completed,
            // directly or through ForceFinish.
            Assert(tasks.Count == 0, "Tried to start a loading screen before the current one was finished.");
            
            timers.Clear();
            process = processData;
            
            var loadingTasks = processData.Tasks;
            
            LogDebug("Starting loading process with %", loadingTasks.StringSeparate(t => t.name));
            
            taskCount = loadingTasks.Length;
            progress = 0.0f;

            // Snaps the bar to empty instead of letting Update ease it back down from the previous
            // process.
            var loadingBarScale = loadingBar.transform.localScale;
            loadingBarScale.x = 0.0f;
            loadingBar.transform.localScale = loadingBarScale;
            
            if (showTitle)
            {
                // A process without TitleOverride uses the default title.
                loadingTitle.ContentId = processData.TitleOverride ?? defaultTitleContentId;
            }

            loadingBarRoot.SetActive(processData.ShowLoadingBar);
            
            foreach (var loadingTask in loadingTasks)
            {
                taskLocalizations[loadingTask] = loadingTask.LoadingBarContent;
                tasks.Add(loadingTask);
            }
            
            loadingTips.ContentId = tips.GetRandom();
            
            Show(onOpen);
            UpdateBar();
        }

        /// <summary>
        /// Goes through the singleton system's Depend rather than a direct reference, so the timer
        /// is added on the instance that system supplies.
        /// </summary>
        public static void StartTimer(LoadingTaskId taskId)
        {
            Singletons.ExternalMainInstance.Depend<LoadingScreen>(l => l.DoStartTimer(taskId));
        }
        
        private void DoStartTimer(LoadingTaskId taskId)
        {
            timers.Add(new LoadingTimer(taskId, Time.time));
        }
        
        public void CompleteTask(LoadingTaskId taskId)
        {
            // -1 means no timer was found; real durations are zero or more, so the -0.5 checks
            // below tell the two apart.
            float timedTime = -1.0f;
            
            // Only the first timer for this task is closed; the break stops there.
            for (int i = 0; i < timers.Count; i++)
            {
                var t = timers[i];
                if (t.TaskId == taskId)
                {
                    t.EndTime = Time.time;
                    timers[i] = t;

                    timedTime = t.EndTime - t.StartTime;
                    
                    break;
                }
            }

            // An untimed marker with StartTime -1 is added so the final summary still lists the
            // task.
            if (timedTime < -0.5f)
            {
                // Doesn't exist!
                timers.Add(new LoadingTimer(taskId, -1.0f));
            }
            
            Assert(taskId != null, "taskId was null!");
            
            // Removing the task from the list moves the description on to the next pending task.
            var index = tasks.FindIndex(t => t == taskId);
            
            Assert(index >= 0, "Task '%' was not found in task list %", taskId, process);

            var task = tasks[index];
            
            tasks.RemoveAt(index);

            LogDebug(
                "Task '%' finished.".Format(task.name) + 
                    (timedTime < -0.5f ? " Untimed.": " %s.".Format(timedTime)) + 
                    (tasks.Count > 0 ? " Waiting on %.".Format(tasks.StringSeparate(t => t.name)) : string.Empty));

            if (tasks.Count == 0)
            {
                LogDebug("All tasks complete!:\n%", timers.StringSeparate(t =>
                {
                    if (t.StartTime < -0.5f)
                    {
                        return t.TaskId.name + ": Untimed";
                    }

                    return "%: %s".Format(t.TaskId.name, t.EndTime - t.StartTime);
                }, "\n"));
            }
            
            // Completed fraction: with 4 tasks and 3 still pending this is 1 - 3/4 = 0.25; the
            // last completion gives 1.
            progress = 1.0f - (tasks.Count / (float) taskCount);

            UpdateBar();
            
            // Hide starts before the event fires and process is cleared only afterwards, so
            // handlers receive the finished process.
            if (tasks.Count == 0)
            {
                Hide();
                OnProcessComplete.Fire(process);
                process = null;
            }
        }
        
        /// <summary>
        /// Moves the bar by loadingBarSpeed times Time.fixedDeltaTime per frame: with speed 2 and a
        /// step of 0.02 it gains 0.04 per frame until within 0.001 of progress.
        /// </summary>
        private void Update()
        {
            var scale = loadingBar.transform.localScale;
            
            if (Mathf.Abs(progress - scale.x) > 0.001f)
            {
                scale.x = Mathf.MoveTowards(scale.x, progress, loadingBarSpeed * Time.fixedDeltaTime);
                loadingBar.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Each CompleteTask call removes tasks[0], so the loop ends; the last call hides the
        /// screen and raises OnProcessComplete.
        /// </summary>
        public void ForceFinish()
        {
            while (tasks.Count > 0)
            {
                CompleteTask(tasks[0]);
            }
        }

        private void UpdateBar()
        {
            // Snaps the bar full once every task is done instead of waiting for Update to ease it
            // there.
            if (Mathf.Approximately(progress, 1f))
            {
                var scale = loadingBar.transform.localScale;
                
                scale.x = 1f;
                
                loadingBar.transform.localScale = scale;
            }

            if (tasks.Count > 0)
            {
                loadingDescription.ContentId = taskLocalizations.VGet(tasks[0]);
            }
            else
            {
                loadingDescription.ContentId = doneContentId;
            }
        }
        
        /// <summary>
        /// Fades the canvas in, enabling input while the fade runs; onDone is called one frame
        /// after the loop ends even if a Hide interrupted the fade.
        /// </summary>
        private IEnumerator StartShow(Action onDone)
        {
            while (showing && Mathf.Abs(1.0f - canvasGroup.alpha) > 0.001f)
            {
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;

                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1.0f, fadeSpeed * Time.fixedDeltaTime);

                yield return null;
            }

            // Snaps to exactly 1 unless a Hide has taken over meanwhile.
            if (showing)
            {
                canvasGroup.alpha = 1.0f;
            }
            
            yield return null;
            
            onDone.Fire();
        }

        /// <summary>
        /// After the short delay, fades out and disables input; a Show in the meantime ends the
        /// loop and skips the final snap to 0.
        /// </summary>
        private IEnumerator StartHide()
        {
            // Needed to make sure it isn't immediately re-enabled.
            yield return new WaitForSeconds(0.1f);
            
            while (!showing && Mathf.Abs(canvasGroup.alpha) > 0.001f)
            {
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
                
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0.0f, fadeSpeed * Time.fixedDeltaTime);

                yield return null;
            }

            if (!showing)
            {
                canvasGroup.alpha = 0.0f;
            }
        }

        private void Show(Action onDone)
        {
            showing = true;
            StartCoroutine(StartShow(onDone));
        }

        private void Hide()
        {
            showing = false;
            StartCoroutine(StartHide());
        }
    }
}
