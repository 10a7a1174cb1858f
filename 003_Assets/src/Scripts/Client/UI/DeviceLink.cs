using UnityEngine;
using BMNet;
using DeviceType = BMNet.DeviceType;

public class DeviceLink : MonoBehaviour {
	public dfPanel step_panel;
	public dfPanel step1;
	public dfPanel step2;
	public dfPanel step3;

	public dfTextbox code_input;
	public dfLabel code_output;
	private enum CurStep {
		STEP1,
		STEP2,
		STEP3
	}
	private CurStep cur_step;

	private dfTweenVector2 scale;
	private dfTweenVector3 position;

	private Vector2 CloseScale {
		get {
			return new Vector2(170, 800);
		}
	}

	private Vector2 OpenScale {
		get {
			return new Vector2(1070, 800);
		}
	}

	private Vector3 LeftPivot(CurStep step) {
		switch(step) {
			case CurStep.STEP1:
			return new Vector3(25, 110, 0);

			case CurStep.STEP2:
			return new Vector3(210, 110, 0);

			case CurStep.STEP3:
			return new Vector3(395, 110, 0);
		}
		return Vector3.zero;
	}

	private Vector3 RightPivot(CurStep step) {
		switch(step) {
			case CurStep.STEP1:
			return new Vector3(25, 110, 0);

			case CurStep.STEP2:
			return new Vector3(1110, 110, 0);

			case CurStep.STEP3:
			return new Vector3(1295, 110, 0);
		}
		return Vector3.zero;
	}

	public void Init() {
		step_panel.IsVisible = true;
		cur_step = CurStep.STEP1;
		step1.Size = OpenScale;
		step1.RelativePosition = new Vector3(25, 110);
		step2.Size = CloseScale;
		step2.RelativePosition = RightPivot(CurStep.STEP2);
		step3.Size = CloseScale;
		step3.RelativePosition = RightPivot(CurStep.STEP3);
		scale = step1.GetComponent<dfTweenVector2>();
		position = step1.GetComponent<dfTweenVector3>();
		ChangeVisible(step1.transform, "Open");
		ChangeVisible(step2.transform, "Close");
		ChangeVisible(step3.transform, "Close");
	}

	public void Clear() {
		step_panel.IsVisible = false;
	}

	public void Import() {
		OneToTwo();
		ChangeVisible(step2.transform, "Import");
	}

	public void Export() {
		OneToTwo();
		var first_panel = ChangeVisible(step2.transform, "Export");
		for(int i = 0, count = first_panel.Controls.Count; i < count; ++i) {
			var panel = first_panel.Controls[i];
			if(panel.name.Equals("LinkSame")) {
				var button = panel as dfButton;
				button.Text = Util.LocalizedNameString("LINKFORANDROID");
			}
		}
	}
	
	public void Link() {
		if(string.IsNullOrEmpty(code_input.Text)) {
			return;
		}
		if(!GameCore.IsSNSConnected()) return;

		DeviceType device = DeviceType.UNKNOWN;
		string id = string.Empty;
		SnsType sns = SnsType.NONE;
		string name = string.Empty;
#if UNITY_ANDROID
		device = DeviceType.ANDROID;
		id = GooglePlayManager.instance.player.playerId;
		sns = SnsType.GOOGLE;
		name = GooglePlayManager.instance.player.name;
#elif UNITY_IOS
		device = DeviceType.IOS;
		id = GameCenterManager.player.playerId;
        sns = SnsType.GAMECENTER;
		name = GameCenterManager.player.displayName;
#endif

		if(WebController.Instance != null) WebController.Instance.SendCertCode(code_input.Text, device, id, sns, name, OnAddDevice);
	}

	private void OnAddDevice<T>(T data) {
		StartCoroutine(CampMgr.Instance.FadeOut(0, 1, OnRestart));
	}

	private void OnRestart() {
		SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
	}

	public void LinkSameDevice() {
		TwoToThree();
		var first_panel = ChangeVisible(step3.transform, "LinkSame");
		for(int i = 0, count = first_panel.Controls.Count; i < count; ++i) {
			var panel = first_panel.Controls[i];
			if(panel.name.Equals("Label")) {
				var label = panel as dfLabel;
				label.Text = Util.LocalizedContentsString("LINKFORANDROID");
			}
		}
	}
	
	public void LinkDifferentDevice() {
		TwoToThree();
		ChangeVisible(step3.transform, "LinkDiff");
		if(GameCore.IsSNSConnected()) {
			WebController.Instance.RequestCertCode(OnRecieveCertCode);
		}
	}

	private void OnRecieveCertCode<T>(T data) {
		if(data != null) {
			var result = data as Res_DeviceCertCode;
			code_output.Text = result.code;
		}
	}
	
	public void BackOne() {
		if(cur_step == CurStep.STEP2) {
			TwoToOne();
			ChangeVisible(step1.transform, "Open");
		}
		else if(cur_step == CurStep.STEP3) {
			ThreeToOne();
			ChangeVisible(step1.transform, "Open");
		}
	}
	public void BackTwo() {
		if(cur_step == CurStep.STEP3) {
			ThreeToTwo();
			ChangeVisible(step2.transform, "Export");
		}
	}

	private void OneToTwo() {
		scale.StartValue = OpenScale;
		scale.EndValue = CloseScale;
		scale.Play();
		ChangeVisible(step1.transform, "Close");

		scale = step2.GetComponent<dfTweenVector2>();
		scale.StartValue = CloseScale;
		scale.EndValue	= OpenScale;

		position = step2.GetComponent<dfTweenVector3>();
		position.StartValue = RightPivot(CurStep.STEP2);
		position.EndValue = LeftPivot(CurStep.STEP2);
		scale.Play();
		position.Play();

		cur_step = CurStep.STEP2;
	}

	private void TwoToThree() {
		scale.StartValue = OpenScale;
		scale.EndValue = CloseScale;
		scale.Play();
		ChangeVisible(step2.transform, "Close");

		scale = step3.GetComponent<dfTweenVector2>();
		scale.StartValue = CloseScale;
		scale.EndValue	= OpenScale;

		position = step3.GetComponent<dfTweenVector3>();
		position.StartValue = RightPivot(CurStep.STEP3);
		position.EndValue = LeftPivot(CurStep.STEP3);
		scale.Play();
		position.Play();

		cur_step = CurStep.STEP3;
	}

	private void TwoToOne() {
		scale.StartValue = OpenScale;
		scale.EndValue = CloseScale;
		position.StartValue = LeftPivot(CurStep.STEP2);
		position.EndValue = RightPivot(CurStep.STEP2);
		scale.Play();
		position.Play();
		ChangeVisible(step2.transform, "Close");

		scale = step1.GetComponent<dfTweenVector2>();
		scale.StartValue = CloseScale;
		scale.EndValue	= OpenScale;

		position = step2.GetComponent<dfTweenVector3>();
		scale.Play();

		cur_step = CurStep.STEP1;
	}

	private void ThreeToOne() {
		scale.StartValue = OpenScale;
		scale.EndValue = CloseScale;
		position.StartValue = LeftPivot(CurStep.STEP3);
		position.EndValue = RightPivot(CurStep.STEP3);
		scale.Play();
		position.Play();
		ChangeVisible(step3.transform, "Close");

		position = step2.GetComponent<dfTweenVector3>();
		position.StartValue = LeftPivot(CurStep.STEP2);
		position.EndValue = RightPivot(CurStep.STEP2);
		position.Play();

		scale = step1.GetComponent<dfTweenVector2>();
		scale.StartValue = CloseScale;
		scale.EndValue	= OpenScale;

		position = step2.GetComponent<dfTweenVector3>();
		scale.Play();
		position.Play();
		
		cur_step = CurStep.STEP1;
	}

	private void ThreeToTwo() {
		scale.StartValue = OpenScale;
		scale.EndValue = CloseScale;
		position.StartValue = LeftPivot(CurStep.STEP3);
		position.EndValue = RightPivot(CurStep.STEP3);
		scale.Play();
		position.Play();
		ChangeVisible(step3.transform, "Close");

		scale = step2.GetComponent<dfTweenVector2>();
		scale.StartValue = CloseScale;
		scale.EndValue	= OpenScale;

		position = step2.GetComponent<dfTweenVector3>();
		scale.Play();
		
		cur_step = CurStep.STEP2;
	}

	private dfPanel ChangeVisible(Transform tr, string panelName) {
		dfPanel result = null;
		foreach(Transform panel_tr in tr) {
			var panel = panel_tr.GetComponent<dfPanel>();
			if(panel_tr.name.Equals(panelName)) {
				result = panel;
				panel.IsVisible = true;
			}
			else {
				panel.IsVisible = false;
			}
		}
		return result;
	}
}
