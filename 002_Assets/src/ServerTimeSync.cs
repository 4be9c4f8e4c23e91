using Assets.Scripts.Metagame.Authentication;
using System.Collections;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.Util;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Utilities;

/// <summary>
/// We just would like to know the time for various purposes. This syncs the time on login, and whenever
/// you get back from being backgrounded on mobile. Then on every request (where it is "needed") the script
/// can sync the time again, if its been more than the timeout.
/// </summary>
public class ServerTimeSync : DJBehaviour
{
	[SerializeField, ReadOnly] private float lastSuccessfulTimeSync;
	[SerializeField, ReadOnly] private int serverTimeSecs;
	[SerializeField] private float serverTimeCheckTime = 60;
	[SingletonRef] private VersionedCloudScript versionedCloudScript;

	private bool timeLoadInProgress;
	private WaitForSeconds waitTime;

	protected override void Awake()
	{
		base.Awake();
		timeLoadInProgress = false;
		// Built once from serverTimeCheckTime. Changing the field later does not change the loop
		// interval.
		waitTime = new WaitForSeconds(serverTimeCheckTime);
	}

	void Start()
	{
		Singletons.Get<PlayerLogin>().onPlayerLogin.AddListener(OnPlayerLogin);
	}

	private void OnPlayerLogin()
	{
		Singletons.Depend<VersionManager>(vm =>
		{
			vm.OnReady.Event += () =>
			{
				// Each login adds another OnReady handler, and each handler starts another loop.
				// The checks in LoadTime keep those loops from overlapping requests.
				StartCoroutine(SyncTime());
			};
		});
	}

	private IEnumerator SyncTime()
	{
		while (true)
		{
			LoadTime();
			yield return waitTime;
		}
	}

	private void OnApplicationPause(bool pause)
	{
		// Resuming resyncs only after at least one success. Before that, the login loop handles
		// syncing.
		if (!pause && lastSuccessfulTimeSync > 0)
		{
			LoadTime();
		}
	}

	void LoadTime()
	{
		if (timeLoadInProgress)
		{
			LogWarning("time load already in progress");
			return;
		}

		//this logs on every game load WARNING
		PlayerLogin login = Singletons.TryGet<PlayerLogin>();
		if (login == null || !login.OnLogin.Fired)
		{
			LogWarning("PlayFab auth not completed yet");
			return;
		}

		// Throttle: with a check time of 60 and the last sync at 100 seconds, calls before 160
		// seconds return early.
		if (lastSuccessfulTimeSync > 0 && Time.time - lastSuccessfulTimeSync < serverTimeCheckTime)
		{
			return;
		}

		// Set before the request is sent. Both the success and error callbacks clear it.
		timeLoadInProgress = true;

		var playfabRequest = new ExecuteCloudScriptRequest
		{
			FunctionName = "getTime",
			GeneratePlayStreamEvent = true
		};
		versionedCloudScript.ExecuteCloudScript(playfabRequest,
			(ExecuteCloudScriptResult result) =>
			{
				// FunctionResult is an object, so this unboxing cast requires a boxed ulong or it
				// throws InvalidCastException.
				ulong temp = (ulong)result.FunctionResult;
				serverTimeSecs = (int)temp;

				TimeUtil.SetServerTime(serverTimeSecs);
				lastSuccessfulTimeSync = Time.time;
				timeLoadInProgress = false;
			},
			(PlayFabError error) =>
			{
				LogError("Failed to load time : " + JsonUtility.ToJson(error));
				timeLoadInProgress = false;
			}
		);
	}
}
