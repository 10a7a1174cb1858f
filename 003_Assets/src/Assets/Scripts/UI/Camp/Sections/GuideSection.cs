/*
 * Web-view section titled GUIDE that assigns its page address to url before calling base Init.
 */
using UnityEngine;

public class GuideSection : WebViewSection {
    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("GUIDE");
    }

    protected override void Init() {
        url = "http://notice.ire.studio.example/Guide/GuideList";
        base.Init();
    }
}
