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
            GuestLogin(device);
            Do("type nickname C" + device.Replace("-device-", ""), "call CreateCharacterGUI OnDecide");
            Store st = GameServer.Program.store;
            if (setup != null)
                lock (st.sync) setup(st, st.Char(User(device).character_sn));
            Boot(device);
            Do("call LoginGUI LoginUseDevice", "call Popup OnOK");
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
        }

        protected static int Gold(string device)
        {
            Store st = GameServer.Program.store;
            lock (st.sync) return st.Char(User(device).character_sn).gold;
        }
    }
}
