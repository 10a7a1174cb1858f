using System;
using GameServer;
using Xunit;

namespace Tests.Camp
{
    // The camp on a fresh character whose server-side state a test sets before the login that opens the camp.
    public class CampSession : Tests.Start.GameSession
    {
        protected void Camp(string device, Action<Store, Character> setup = null)
        {
            // The character name is C plus the device id without "-device-": k1-device-0001 gives
            // Ck10001.
            ToCamp(device, "C" + device.Replace("-device-", ""), setup);
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
        }
    }
}
