/*
 * Sends one request at a time as a Unity coroutine. The request object is serialized into a
 * PurePacket, posted as the payload form field with the saved cookie header, and the response is
 * deserialized and passed with the receiver to the onComplete callback given to the constructor.
 * While a request is in flight (req is not null), new sends are handed to
 * WebController.BackupPacket, and once a send finishes, req is cleared and RestorePacket is
 * called. Failures whose message does not mention encrypt are retried by starting a new coroutine
 * on the MonoBehaviour. After MaxRetryCount retries, an error popup is shown and the queue is
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using BM;
using BMNet;

public class BmWebClient
{
    int chatPort = 0;
    string chatServer = string.Empty;

    public string ChatServer
    {
        get { return chatServer; }
        set { chatServer = value;}
    }

    public int ChatPort
    {
        get { return chatPort; }
        set { chatPort = value; }
    }

    private UnityEngine.MonoBehaviour mb;
    private HTTP.Request req;
    public BmWebClient(MonoBehaviour _mb, Action<PurePacket, Action<object>> _onComplete)
    {
        mb = _mb;
        onComplete = _onComplete;
    }

    /// <summary>
    /// True only when no request is outstanding.
    /// </summary>
    private bool CheckSend()
    {
        if (req == null)
            return true; 

        return false;
    }

    /// <summary>
    /// Drops the outstanding request so sends can go out again, then hands back any backed-up
    /// packet.
    /// </summary>
    public void Reset()
    {
        req = null;
        WebController.Instance.RestorePacket();
    }

    string serverURL = "http://api.gameserver.example/game/proxy";


    readonly string key = "payload";
    readonly string key_cookie = "Cookie";

    int MaxRetryCount = 3;

    Dictionary<string, string> headers = new Dictionary<string, string>();


    Action<PurePacket, Action<object>> onComplete;

    public IEnumerator Send_AndWait<T>(T req_object, Action<object> receiver, int retry= 0) where T : new()
    {
        if (CheckSend())
        {            
            bool need_ui = false;

            Exception ex = null;
            WWWForm form = null;
            string message = null;
            string result = null;
            PurePacket resRaw = null;
            try
            {
                form = new WWWForm();

                foreach (string key in headers.Keys)
                {
                    form.headers.Add(key, headers[key]);
                }

                message = PurePacket.Create<T>(req_object).Serialize();
                form.AddField(this.key, message);

                try
                {
                    // When the URL uses the fixed host name, it is resolved through DNS. If the
                    // first address differs from a fixed expected address, the host is replaced by
                    // the resolved address. A DNS failure lands in the catch, which substitutes
                    // the fixed address. The change is kept in serverURL for every later send.
                    if( serverURL.ToLower().IndexOf( "api.gameserver.example" ) >= 0 && System.Net.Dns.GetHostAddresses("api.gameserver.example")[0].ToString() != "203.0.113.10" )
                    {
                        serverURL = serverURL.ToLower().Replace( "api.gameserver.example", System.Net.Dns.GetHostAddresses("api.gameserver.example")[0].ToString() );
                        Debug.LogWarning("[Send_AndWait] (New) serverURL : " + serverURL);
                    }
                }
                catch
                {
                    if( serverURL.ToLower().IndexOf( "api.gameserver.example" ) >= 0 )
                    {
                        serverURL = serverURL.ToLower().Replace( "api.gameserver.example", "203.0.113.10" );
                        Debug.LogWarning("[Send_AndWait] (New-2) serverURL : " + serverURL);
                    }
                }

                req = new HTTP.Request(serverURL, form);
                

                req.timeout = 10f;

                // The loading popup is shown only in the Camp or Game scene after system data has
                // loaded; need_ui records that it must be cancelled.
                if (SystemDataMgr.Instance.IsInitialized)
                {
                    if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                    {
                        need_ui = true;
                        PopupMgr.StartWaitForLoading();
                    }
                }

            }
            catch (Exception e)
            {
                ex = e;
            }

            // Suspends the coroutine until the request completes or times out after ten seconds.
            yield return req.Send();  // 보내고 받는 거다

            try
            {
                if (need_ui)
                {
                    PopupMgr.CancelWaitForLoading();
                }

                if (req.exception != null)
                {
                    Debug.LogError("##### Uniweb error");
                    throw req.exception;
                }

                result = req.response.Text;
                resRaw = PurePacket.Deserialize(result);
                if (req.response.headers.Contains("SET-COOKIE"))
                {
                    // Only the latest cookie string is kept and sent with every later request.
                    SetCookie(req.response.headers.Get("SET-COOKIE"));
                }

                try
                {                    
                    // An exception from the callback is not retried. The coroutine ends, and the
                    // finally block still cleans up when retry is 0.
                    onComplete(resRaw, receiver);
                }
                catch (Exception e)
                {
                    ex = e;

                    req = null;
                    yield break;
                }

                // Reset after success so the finally block also cleans up when a retried attempt
                // succeeds.
                retry = 0;
            }
            catch (Exception e)
            {
                string serviceType = string.Empty;

                Debug.LogError("서비스 타입 : " + serviceType);
                Debug.LogError(e.Message);

                // Errors that mention encrypt are neither retried nor shown in a popup.
                if (e.Message.ToLower().IndexOf("encrypt") == -1)
                {
                    // With MaxRetryCount 3, a send gets up to four attempts. A failing attempt
                    // keeps retry above 0, so its finally block skips the cleanup and leaves it to
                    // the retry's own coroutine.
                    if (retry < MaxRetryCount)
                    {
                        retry++;
                        req = null;

                        mb.StartCoroutine(Send_AndWait<T>(req_object, receiver, retry));
                    }
                    else
                    {
                        // Here retry is above 0, so the finally block skips the cleanup and req
                        // stays set, holding back new sends until OnSendError calls Reset.
                        Popup popup = PopupMgr.AddPopup(PopupType.ONE, OnSendError);
                        popup.SetData<string>("FAILNETWORK");
                        
                        WebController.Instance.ClearQueue();
                    }
                }
            }
            finally
            {
                if (retry == 0)
                {
                    req = null;
                    GameCore.RefreshNetworkTime();
                    WebController.Instance.RestorePacket();
                }
            }            
        }        
        else
        {
            WebController.Instance.BackupPacket(req_object, receiver);
        }
    }

    void OnSendError(bool is_ok)
    {
        WebController.Instance.ClearQueue();
        Reset();
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
    }

    void SetCookie(string cookie_string)
    {
        if (headers.ContainsKey(key_cookie))
        {
            headers[key_cookie] = cookie_string;
        }
        else
        {
            headers.Add(key_cookie, cookie_string);
        }
    }
}
