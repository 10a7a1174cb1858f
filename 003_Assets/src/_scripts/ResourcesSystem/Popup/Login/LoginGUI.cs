/*
 * Runs the login screen. SNS or device login starts a WebController request. Its callback stores
 * the method used, registers GCM, and pushes character creation or the camp scene.
 * curLoggingMethod acts as an in-flight guard, so a second login is ignored until a callback
 * resets it to None.
 */
using UnityEngine;
using BMNet;

[AddComponentMenu("Game/GUI/LoginGUI")]
public class LoginGUI : MonoBehaviour {
    public dfSprite sns_icon;
    public dfLabel sns_label;

    private LoginMethod curLoggingMethod;

    private void Start()
    {
        sns_icon.SpriteName = "Google_Play_Game_Service";
        sns_label.Text = Util.LocalizedNameString("GOOGLEPLAYLOGIN");

        curLoggingMethod = LoginMethod.None;
        // On entry the stored login method is set to None; it is written out only when
        // WriteApplicationData returns true.
        if (SaveDataMgr.WriteApplicationData<byte>("?tag=LOGIN_METHOD", (byte)curLoggingMethod))
        {
            SaveDataMgr.SaveApplicationData();
        }
    }

    public void LoginUseSNS()
    {
        if (curLoggingMethod == LoginMethod.None)
        {
            if (!GameCore.IsSNSConnected())
            {
                GameCore.TryConnectSNS(OnSNSLogin);
            }
            else
            {
                WebController.Instance.LoginUseSNS(OnGameLogin);
            }
            // This is set after either branch, so repeated taps do nothing; a failed SNS connect
            // resets it in OnSNSLogin.
            curLoggingMethod = LoginMethod.SNS;
        }
    }

    private void OnSNSLogin(bool res)
    {
        if (res)
        {
            WebController.Instance.LoginUseSNS(OnGameLogin);
        }
        else
        {
            curLoggingMethod = LoginMethod.None;
        }
    }

    public void LoginUseDevice()
    {
        // Device login asks for confirmation first; only an OK answer continues, in
        // OnLoginUseDevice.
        Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnLoginUseDevice);
        popup.SetData<string>("DEVICELOGIN");
    }

    private void OnLoginUseDevice(bool is_ok)
    {
        if (is_ok && curLoggingMethod == LoginMethod.None)
        {
            WebController.Instance.LoginUseDevice(OnGameLogin);
            curLoggingMethod = LoginMethod.Device;
        }
    }

    private void OnGameLogin(object data)
    {
        // The method that just succeeded is stored before it is reset below.
        if (SaveDataMgr.WriteApplicationData<byte>("?tag=LOGIN_METHOD", (byte)curLoggingMethod))
        {
            SaveDataMgr.SaveApplicationData();
        }
        curLoggingMethod = LoginMethod.None;
        GameCore.RegisterGCM();
        Res_Login res = data as Res_Login;
        // A character_sn of 0 sends the player to character creation; any other value goes to the
        // camp.
        if (res.character_sn == 0)
        {
            SceneMgr.Instance.PushScene(SCENE_ID.Scene_CreateCharacter);
        }
        else
        {
            SceneMgr.Instance.PushScene(SCENE_ID.Scene_Camp);
        }
    }

}
