/*
 * Web-view section titled NOTICE that assigns its page address to url before calling base Init.
 */
using UnityEngine;

public class NoticeSection : WebViewSection {

    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("NOTICE");
    }

    protected override void Init() {
        url = "http://notice.ire.studio.example/Notice/NotiList";
        base.Init();
    }
}
