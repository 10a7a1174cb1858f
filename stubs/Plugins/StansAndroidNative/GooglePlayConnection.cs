// Stand-in for Stan's Assets Android Native (Google Play Games connection): written from the project's callers.
using System;
using UnityEngine;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED,
}

public enum GP_ConnectionResultCode
{
	SUCCESS = 0,
	SIGN_IN_REQUIRED = 4,
	CANCELED = 13,
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public GooglePlayConnectionResult(GP_ConnectionResultCode code)
	{
		this.code = code;
	}
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	// the Google account signed in on the device: the run's setting GOOGLE_PLAY_ACCOUNT, "PLAYERID" or "PLAYERID:NAME"; none when unset
	static GooglePlayerTemplate SignedInAccount()
	{
		string account = Environment.GetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT");
		if(string.IsNullOrEmpty(account))
			return null;
		int colon = account.IndexOf(':');
		return colon < 0 ? new GooglePlayerTemplate(account, account) : new GooglePlayerTemplate(account.Substring(0, colon), account.Substring(colon + 1));
	}

	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate {};

	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public bool isInitialized;

	void Awake()
	{
		isInitialized = true;
	}

	public void connect()
	{
		if(state != GPConnectionState.STATE_DISCONNECTED)
			return;

		state = GPConnectionState.STATE_CONNECTING;
		GooglePlayerTemplate account = SignedInAccount();
		if(account != null)
		{
			Debug.Log("GooglePlayConnection: connect as " + account.name + " (" + account.playerId + ")");
			Later(() => {
				state = GPConnectionState.STATE_CONNECTED;
				GooglePlayManager.instance.player = account;
				ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS));
			});
			return;
		}

		// no Google account on the device: sign-in is required, and nobody completes it
		Debug.Log("GooglePlayConnection: connect: no Google account signed in on this device");
		Later(() => {
			ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_REQUIRED));
			Later(() => {
				Debug.Log("GooglePlayConnection: sign-in cancelled");
				state = GPConnectionState.STATE_DISCONNECTED;
				ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.CANCELED));
			});
		});
	}
}
