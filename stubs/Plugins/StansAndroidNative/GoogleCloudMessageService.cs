// Stand-in for Stan's Assets Android Native (Google Cloud Messaging): written from the project's callers.
using UnityEngine;

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
	public const string CLOUD_MESSAGE_SERVICE_REGISTRATION_RECIVED = "cloud_message_service_registration_recived";

	public string registrationId = string.Empty;

	public void RgisterDevice()
	{
		Debug.Log("GoogleCloudMessageService: RgisterDevice");
		Later(() => {
			registrationId = "gcm-" + SystemInfo.deviceUniqueIdentifier;
			Debug.Log("GoogleCloudMessageService: registrationId " + registrationId);
			dispatch(CLOUD_MESSAGE_SERVICE_REGISTRATION_RECIVED);
		});
	}
}
