// Stand-in for Everyplay (video recording and sharing): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public static event Action RecordingStarted = delegate {};
	public static event Action RecordingStopped = delegate {};

	private static bool recording;
	private static bool hasRecording;
	private static int maxRecordingMinutesLength;
	private static bool lowMemoryDevice;
	private static Dictionary<string, object> metadata = new Dictionary<string, object>();

	/// <summary>
	/// Both give true on every device here; Everyplay's own checks depend on the platform and
	/// hardware.
	/// </summary>
	public static bool IsSupported() { return true; }
	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }

	public static void StartRecording()
	{
		if(recording)
			return;
		Debug.Log("Everyplay: StartRecording (max " + maxRecordingMinutesLength + " min, low memory " + lowMemoryDevice + ")");
		recording = true;
		RecordingStarted();
	}

	public static void StopRecording()
	{
		if(!recording)
			return;
		Debug.Log("Everyplay: StopRecording");
		recording = false;
		hasRecording = true;
		RecordingStopped();
	}

	public static void PauseRecording()
	{
		// Only logs, so recording goes on; Everyplay itself pauses the capture.
		Debug.Log("Everyplay: PauseRecording");
	}

	public static void ResumeRecording()
	{
		if(recording)
			Debug.Log("Everyplay: ResumeRecording");
	}

	public static void SetMetadata(Dictionary<string, object> values)
	{
		foreach(KeyValuePair<string, object> kv in values)
			metadata[kv.Key] = kv.Value;
	}

	public static void SetMaxRecordingMinutesLength(int minutes) { maxRecordingMinutesLength = minutes; }
	public static void SetLowMemoryDevice(bool state) { lowMemoryDevice = state; }

	public static void Show()
	{
		Debug.Log("Everyplay: Show");
	}

	public static void ShowSharingModal()
	{
		string values = string.Empty;
		foreach(KeyValuePair<string, object> kv in metadata)
			values += " " + kv.Key + "=" + kv.Value;
		Debug.Log("Everyplay: ShowSharingModal (" + metadata.Count + " metadata values" + (hasRecording ? "" : ", no recording") + ")" + values);
	}

	public static void PlayLastRecording()
	{
		Debug.Log("Everyplay: PlayLastRecording" + (hasRecording ? "" : " (no recording)"));
	}
}
