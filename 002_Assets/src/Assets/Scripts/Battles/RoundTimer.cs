/*
 * Runs a networked match clock that counts down on the server and drives the warning and overtime
 * UI on clients. Once both timer stats load, the clock starts at game length plus overtime length.
 * Update, on the server only, takes off whole seconds while ContinueCounting is set, which happens
 * after ships are placed. The visible time reaches clients through timeToShow, whose hook formats
 * the localized placeholder text. Crossing set thresholds fires one-shot warning RPCs. Reaching
 * the overtime portion either stops counting if there is a winner or switches to overtime, and
 * running out of time calls a draw.
 */
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.CustomYields;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;

using RalneVia;

namespace Assets.Scripts.Battles
{
public class RoundTimer : DJNetworkBehaviour, Singleton
{
    [SerializeField]
    [Header("Timer stats")]
    private Stat gameLengthStat;
    [SerializeField]
    private Stat overTimeLengthStat;

    [SerializeField]
    [Header("Localization")]
    private ContentId timeWarningContent;
    [SerializeField]
    private ContentId overtimeHeaderContent;
    [SerializeField]
    private ContentId overtimeContent;
    [SerializeField]
    private PlaceholderId timeLeftPlaceholder;
    [SerializeField]
    private float overtimeMessageLength = 4f;
    [SerializeField]
    private float verticalTextFitRatio = 1f;
    [SerializeField]
    private float timeWarningMessageLength = 3f;
    [SerializeField]
    private float verticalTextFitRatioTimeWarning = 1f;

    [ComponentRef]
    private StatLoader stats;
    [SingletonRef]
    private LocalizationManager localization;
    [SingletonRef]
    private WinConditionLogic winConditionLogic;
    [SingletonRef]
    private GameLifeCycle gameLifeCycle;
    [SingletonRef]
    private MessagePopUp.MessagePopUp messagePopUp;
    [SingletonRef]
    private RoundTimerDisplay display;

    /// <summary>
    /// One-shot flags checked in Update so that each warning RPC is sent once. StartOvertime clears
    /// the thirty and ten second flags so those warnings can fire again in overtime.
    /// </summary>
    [SyncVar]
    private bool shownSixtySecondWarning;
    [SyncVar]
    private bool shownThirtySecondWarning;
    [SyncVar]
    private bool shownTenSecondWarning;

    /// <summary>
    /// Shown seconds, synced to clients. Outside overtime it excludes the reserved overtime seconds
    /// and it is never negative; the hook rebuilds the placeholder text.
    /// </summary>
    [SyncVar(hook = nameof(UpdateTimerText))]
    private int timeToShow;

    public float TimeSinceMatchStart { get; private set; }

    /// <summary>
    /// Raw countdown that includes the overtime reserve until overtime starts. With a game of 180
    /// and overtime of 30 it starts at 210 while 180 is shown.
    /// </summary>
    private int timeLeftInMatch;
    private float matchStartTime;
    private int matchLength;
    private StatValue gameLength;
    private StatValue overtimeLength;
    private readonly WaitForSeconds waitLength = new WaitForSeconds(1);

    [SyncVar]
    private bool isOvertime;
    [System.NonSerialized]
    [SyncVar]
    public bool ContinueCounting;
    private bool ready;
    /// <summary>
    /// Fractional seconds carried between frames, so the clock only drops by whole seconds.
    /// </summary>
    private float acc;
    private string timeLeftInMatchString = string.Empty;

    protected override void Awake()
    {
        base.Awake();

        if (NetworkClient.active)
        {
            // The lambda reads the string on demand, so the placeholder always shows the latest
            // value written by UpdateTimerText.
            localization.RegisterReplacement(timeLeftPlaceholder, () => timeLeftInMatchString);
        }

        Singletons.Register<RoundTimer>(this);
    }

    private void Start()
    {
        // The callback waits for both stats; until it runs, ready stays false and Update returns
        // at once.
        stats.MultiDepend(() =>
        {
            gameLength = stats.Get(gameLengthStat);
            overtimeLength = stats.Get(overTimeLengthStat);
            matchLength = gameLength.IntValue + overtimeLength.IntValue;

            timeLeftInMatch = matchLength;
            UpdateTimeLeft(timeLeftInMatch);

            // Match events are subscribed only after the lengths exist, because their handlers and
            // Update rely on overtimeLength.
            gameLifeCycle.OnShipsPlaced.Event += OnMatchStart;
            gameLifeCycle.OnMatchEnd.Event += OnMatchEnd;
            ready = true;
        }, gameLengthStat, overTimeLengthStat);
    }

    private void OnMatchStart()
    {
        ContinueCounting = true;
        matchStartTime = Time.time;
    }

    private void OnMatchEnd(TeamID winner)
    {
        // Stops any warning or overtime animation coroutines that are still running before the
        // display is frozen.
        StopAllCoroutines();
        ContinueCounting = false;

        if (display != null)
        {
            display.textAnimator.SetBool("finished", true);
            display.tenSecondWarning.SetActive(false);
            display.thirtySecondWarning.SetActive(false);
            AlphaOutOverTimeMessages();
        }
    }

    // Just an sync variable setter; don't do anything else in this hook!
    private void UpdateTimerText(int time)
    {
        // Formats whole minutes and zero-padded seconds, so 75 becomes "1:15". Negative values are
        // clamped to "0:00".
        time = Mathf.Max(0, time);
        if (NetworkClient.active)
        {
            timeLeftInMatchString = string.Format("{0:D}:{1:D2}", time / 60, time % 60);
            localization.OnReplacementChanged(timeLeftPlaceholder);
        }
    }

    private IEnumerator ShowTenSecondWarning()
    {
        display.tenSecondWarning.SetActive(true);
        Animator anim = display.tenSecondWarning.GetComponent<Animator>();
        anim.Play("10SecondCountdown");
        yield return new WaitForAnimation(anim, "10SecondCountdown");
        display.tenSecondWarning.SetActive(false);
    }

    private IEnumerator ShowThirtySecondWarning()
    {
        display.thirtySecondWarning.SetActive(true);
        Animator anim = display.thirtySecondWarning.GetComponent<Animator>();
        anim.Play("30SecondShow");
        anim.SetBool("show", true);
        yield return new WaitForAnimation(anim, "30SecondShow");
        // Two one-second waits keep the thirty second banner up for about two seconds before the
        // hide animation.
        yield return waitLength;
        yield return waitLength;
        anim.SetBool("show", false);
        yield return new WaitForAnimation(anim, "30SecondHide");
        display.thirtySecondWarning.SetActive(false);
    }

    /// <summary>
    /// Plays the extra-seconds banner and then the extra-energy banner in sequence, each shown,
    /// held half a second, then hidden.
    /// </summary>
    private IEnumerator ShowOvertimeMessages()
    {
        yield return new WaitForSeconds(1);
        display.extraSecondsMessage.SetActive(true);
        Animator anim = display.extraSecondsMessage.GetComponent<Animator>();
        anim.SetTrigger("show");
        yield return new WaitForAnimation(anim, "ExtraMessageShow");
        yield return new WaitForSeconds(0.5f);
        anim.SetTrigger("hide");
        yield return new WaitForAnimation(anim, "ExtraMessageHide");
        display.extraSecondsMessage.SetActive(false);
        Animator anim2 = display.extraEnergyMessage.GetComponent<Animator>();
        display.extraEnergyMessage.SetActive(true);
        anim2.SetTrigger("show");
        yield return new WaitForAnimation(anim2, "ExtraEnergyShow");
        yield return new WaitForSeconds(0.5f);
        anim2.SetTrigger("hide");
        yield return new WaitForAnimation(anim2, "ExtraEnergyHide");
        display.extraEnergyMessage.SetActive(false);
    }

    private void AlphaOutOverTimeMessages()
    {
        // Only banners still active when the match ends get the transparent trigger and cause the
        // popup to be force-hidden.
        if (display.extraSecondsMessage.activeInHierarchy)
        {
            messagePopUp.ForceHide();
            var anim = display.extraSecondsMessage.GetComponent<Animator>();
            anim.SetTrigger("transparent");
        }

        if (display.extraEnergyMessage.activeInHierarchy)
        {
            messagePopUp.ForceHide();
            var anim2 = display.extraEnergyMessage.GetComponent<Animator>();
            anim2.SetTrigger("transparent");
        }
    }

    public override void OnStartClient()
    {
        // A client joining during overtime gets isOvertime from the synced state and replays the
        // overtime header, animation and messages.
        if (isOvertime)
        {
            StartOvertime();
        }
    }

    private void UpdateTimeLeft(int newTime)
    {
        timeLeftInMatch = newTime;
        int stamp = timeLeftInMatch;
        if (!isOvertime)
        {
            // Hides the overtime reserve before overtime. For example, 45 left with 30 reserved
            // shows 15.
            stamp -= overtimeLength.IntValue;
        }
        stamp = Mathf.Max(0, stamp);
        timeToShow = stamp;
        UpdateTimerText(timeToShow);
    }

    private void Update()
    {
        if (!ready)
        {
            return;
        }

        if (NetworkServer.active)
        {
            // On the server, the T key takes ten seconds off the raw countdown.
            if (Input.GetKeyDown(KeyCode.T))
            {
                timeLeftInMatch -= 10;
                UpdateTimeLeft(timeLeftInMatch);
            }

            if (ContinueCounting)
            {
                TimeSinceMatchStart = Time.time - matchStartTime;
                acc += Time.deltaTime;
                // A long frame can cover several seconds, so the loop takes off every whole second
                // that has built up.
                while (acc >= 1)
                {
                    timeLeftInMatch -= 1;
                    acc -= 1;
                }
                UpdateTimeLeft(timeLeftInMatch);
            }
            // In overtime, the first win found freezes the clock, which keeps it from reaching the
            // draw below.
            if (isOvertime && winConditionLogic.CheckForWinner())
            {
                ContinueCounting = false;
            }

            // Thresholds are measured against the raw countdown, so before overtime the reserve is
            // added. The sixty second warning is not reset for overtime.
            bool showSixtySecondWarning = timeLeftInMatch <= 60 + overtimeLength.IntValue;
            if (!shownSixtySecondWarning && showSixtySecondWarning)
            {
                shownSixtySecondWarning = true;
                RpcShowSixtySecondWarning();
            }

            bool showThirtySecondWarning = (!isOvertime && timeLeftInMatch <= 30 + overtimeLength.IntValue) || (isOvertime && timeLeftInMatch <= 30);
            if (!shownThirtySecondWarning && showThirtySecondWarning)
            {
                shownThirtySecondWarning = true;
                RpcShowThirtySecondWarning();
            }

            bool showTenSecondWarning = (!isOvertime && timeLeftInMatch <= 10 + overtimeLength.IntValue) || (isOvertime && timeLeftInMatch <= 10);
            if (!shownTenSecondWarning && showTenSecondWarning)
            {
                shownTenSecondWarning = true;
                RpcShowTenSecondWarning();
            }

            // Overtime starts when only the reserve is left, meaning the shown regular time has
            // reached zero.
            bool enterOvertime = !isOvertime && timeLeftInMatch <= overtimeLength.IntValue;
            if (enterOvertime)
            {
                if (winConditionLogic.CheckForWinner())
                {
                    // A winner at the end of regular time freezes the clock at 0. The raw value
                    // stays above zero, so no draw is called.
                    timeToShow = 0;
                    ContinueCounting = false;
                }
                else
                {
                    StartOvertime();
                }
            }

            // Only reached if counting was never stopped by a winner; disabling the component
            // stops further Update calls before the draw.
            bool gameOver = timeLeftInMatch <= 0;
            if (gameOver)
            {
                enabled = false;
                winConditionLogic.Draw();
            }
        }
    }

    private void StartOvertime()
    {
        if (NetworkServer.active)
        {
            isOvertime = true;
            shownTenSecondWarning = false;
            shownThirtySecondWarning = false;
            gameLifeCycle.RaiseOnMatchOvertime();
            // The countdown restarts at the overtime length, and because isOvertime is now set,
            // UpdateTimeLeft shows it in full.
            timeLeftInMatch = (int)overtimeLength.Value;
            UpdateTimeLeft(timeLeftInMatch);
            RpcStartOvertime();
        }

        // Do this server and client side
        if (display != null)
        {
            // This part runs on every peer that has a display, whether it reached StartOvertime
            // directly or through the RPC.
            display.timerHeader.ContentId = overtimeHeaderContent;
            display.textAnimator.SetBool("overtime", true);
            StartCoroutine(ShowOvertimeMessages());
        }

        if (NetworkClient.active)
        {
            messagePopUp.ShowMessage(overtimeContent, null, overtimeMessageLength, verticalTextFitRatio, false);
        }
    }

    [ClientRpc]
    private void RpcStartOvertime()
    {
        // Clients run the same method; the NetworkServer.active guard keeps them out of the
        // state-changing part.
        StartOvertime();
    }

    [ClientRpc]
    private void RpcShowSixtySecondWarning()
    {
        messagePopUp.ShowMessage(timeWarningContent, null, timeWarningMessageLength, verticalTextFitRatioTimeWarning, false);
    }

    [ClientRpc]
    private void RpcShowThirtySecondWarning()
    {
        StartCoroutine(ShowThirtySecondWarning());
    }

    [ClientRpc]
    private void RpcShowTenSecondWarning()
    {
        StartCoroutine(ShowTenSecondWarning());
    }

    private void OnDestroy()
    {
        // Skipped during shutdown so the singleton and localization are left alone while the app
        // closes.
        if (App.Closing)
        {
            return;
        }

        if (localization != null)
        {
            localization.UnregisterReplacement(timeLeftPlaceholder);
        }

        Singletons.Remove<RoundTimer>();
    }

    public void DepleteTime()
    {
        if (NetworkServer.active)
        {
            RpcDepleteTime();
        }

        // Marking every warning as shown stops the shortened clock from setting off late warnings.
        shownTenSecondWarning = true;
        shownThirtySecondWarning = true;
        shownSixtySecondWarning = true;
        // One raw second left is below any overtime reserve, so the server's next Update goes
        // straight to the winner check or overtime.
        UpdateTimeLeft(1);
    }

    [ClientRpc]
    private void RpcDepleteTime()
    {
        DepleteTime();
    }
}
}
