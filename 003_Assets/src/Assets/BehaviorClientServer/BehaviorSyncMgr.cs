/*
 * Defines the serializable per-unit message, plus a component that configures and drives the
 * shared BehaviorClient. Start sets the host flag, then connects if not already connected.
 * FixedUpdate pumps the client, and OnDestroy disconnects.
 */
using UnityEngine;
using Com.Noodle.Client;
using System;
using Com.Noodle;

[System.Serializable]
public class BehaviorInfo
{
    public string unit_sn;
    public float[] forward;
    public float[] position;
    public int motionHash;
    public float speed;
}

public class BehaviorSyncMgr : MonoBehaviour {

    public bool IsHost = true;

    /// <summary>
    /// Picked once per process in the range 0–9999 and used both in MyID and in the connect call.
    /// </summary>
    static int _mySN = new System.Random().Next(10000);
    static string _myid = string.Empty;

    public static string MyID
    {
        get
        {
            // Built on first access and cached afterwards.
            if (_myid.Equals(String.Empty))
                _myid = "동기화테스트" + _mySN;

            return _myid;
        }
    }

	void Start () {
        
        BehaviorClient.Instance.IsHost = IsHost;

        if (!BehaviorClient.Instance.IsConnected)
        {
            BehaviorClient.Instance.Connect2Server(PlayerPrefs.GetString("BehaviorServer", "127.0.0.1"), PlayerPrefs.GetInt("BehaviorPort", 7776), MyID, _mySN, 6789);
        }
	}
	
	// Update is called once per frame
	void Update () {
      
	}

    void FixedUpdate() { BehaviorClient.Instance.FixedUpdate(); }

    void OnDestroy()
    {
        BehaviorClient.Instance.Disconnect();
    }
}
