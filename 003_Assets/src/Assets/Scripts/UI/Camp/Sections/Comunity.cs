/*
 * Opens an external web page instead of showing a section, then immediately hides the section
 * again.
 */
using UnityEngine;

public class Comunity : Section {
    protected override void SetTitle() {
    }

    public override void ViewSection() {
        Application.OpenURL("http://www.studio.example");
        CampMgr.Instance.HideSection();
    }

    public override void HideSection() {

    }
}
