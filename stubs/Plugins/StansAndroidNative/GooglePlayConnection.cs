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
	// the Google account signed in on the device; none by default (a test or the host may set one)
	public static GooglePlayerTemplate signedInAccount;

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
		GooglePlayerTemplate account = signedInAccount;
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
