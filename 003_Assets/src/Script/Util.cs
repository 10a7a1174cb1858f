/*
 * Shared static helpers for the game: currency symbol lookup, probability rolls, time strings
 * built from localized templates, scene-hierarchy walkers, view-wedge planes, debug primitives,
 * audio volume and item-grade tables. The time formatters read the "TimeFormat" entry through
 * LocalizedContentsString and split it on commas, using indexes 0 to 3 as the templates for days,
 * hours, minutes and seconds. AppendString concatenates the pieces. Several walkers recurse
 * depth-first over Transform children, the parent included.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Thinksquirrel.Utilities; // camera shake

public static class Util
{
	/// 통화 심볼 변환 테이블 리스트 참조는 
	/// http://analytics.tikalk.com/2012/12/currencies-languages-table-for-the.html
	public static Dictionary <string,string> Currencies = new Dictionary <string,string>
	{
		{ "AED", "د.إ.‏" },
		{ "AFN", "؋ " },
		{ "ALL", "Lek" },
		{ "AMD", "դր." },
		{ "ARS", "$" },
		{ "AUD", "$" },
		{ "AZN", "man." },
		{ "BAM", "KM" },
		{ "BDT", "৳" },
		{ "BGN", "лв." },
		{ "BHD", "د.ب.‏ " },
		{ "BND", "$" },
		{ "BOB", "$b" },
		{ "BRL", "R$" },
		{ "BYR", "р." },
		{ "BZD", "BZ$" },
		{ "CAD", "$" },
		{ "CHF", "fr." },
		{ "CLP", "$" },
		{ "CNY", "¥" },
		{ "COP", "$" },
		{ "CRC", "₡" },
		{ "CSD", "Din." },
		{ "CZK", "Kč" },
		{ "DKK", "kr." },
		{ "DOP", "RD$" },
		{ "DZD", "DZD" },
		{ "EEK", "kr" },
		{ "EGP", "ج.م.‏ " },
		{ "ETB", "ETB" },
		{ "EUR", "€" },
		{ "GBP", "£" },
		{ "GEL", "Lari" },
		{ "GTQ", "Q" },
		{ "HKD", "HK$" },
		{ "HNL", "L." },
		{ "HRK", "kn" },
		{ "HUF", "Ft" },
		{ "IDR", "Rp" },
		{ "ILS", "₪" },
		{ "INR", "रु" },
		{ "IQD", "د.ع.‏ " },
		{ "IRR", "ريال " },
		{ "ISK", "kr." },
		{ "JMD", "J$" },
		{ "JOD", "د.ا.‏ " },
		{ "JPY", "¥" },
		{ "KES", "S" },
		{ "KGS", "сом" },
		{ "KHR", "៛" },
		{ "KRW", "₩" },
		{ "KWD", "د.ك.‏ " },
		{ "KZT", "Т" },
		{ "LAK", "₭" },
		{ "LBP", "ل.ل.‏ " },
		{ "LKR", "රු." },
		{ "LTL", "Lt" },
		{ "LVL", "Ls" },
		{ "LYD", "د.ل.‏ " },
		{ "MAD", "د.م.‏ " },
		{ "MKD", "ден." },
		{ "MNT", "₮" },
		{ "MOP", "MOP" },
		{ "MVR", "ރ." },
		{ "MXN", "$" },
		{ "MYR", "RM" },
		{ "NIO", "N" },
		{ "NOK", "kr" },
		{ "NPR", "रु" },
		{ "NZD", "$" },
		{ "OMR", "ر.ع.‏ " },
		{ "PAB", "B/." },
		{ "PEN", "S/." },
		{ "PHP", "PhP" },
		{ "PKR", "Rs" },
		{ "PLN", "zł" },
		{ "PYG", "Gs" },
		{ "QAR", "ر.ق.‏ " },
		{ "RON", "lei" },
		{ "RSD", "Din." },
		{ "RUB", "р." },
		{ "RWF", "RWF" },
		{ "SAR", "ر.س.‏ " },
		{ "SEK", "kr" },
		{ "SGD", "$" },
		{ "SYP", "ل.س.‏ " },
		{ "THB", "฿" },
		{ "TJS", "т.р." },
		{ "TMT", "m." },
		{ "TND", "د.ت.‏ " },
		{ "TRY", "TL" },
		{ "TTD", "TT$" },
		{ "TWD", "NT$" },
		{ "UAH", "₴" },
		{ "USD", "$" },
		{ "UYU", "$U" },
		{ "UZS", "so'm" },
		{ "VEF", "Bs. F." },
		{ "VND", "₫" },
		{ "XOF", "XOF" },
		{ "YER", "ر.ي.‏ " },
		{ "ZAR", "R" },
		{ "ZWL", "Z$" },
	};

	// 확률 체크 
	public static bool CheckProbability(int probability)
	{
		// 확률은 백분율로 처리
		// 0 ~ 9999 사이의 난수와 비교한다
		if(probability <= 0)
			return false;

		// The scale actually runs to 10000: 2500 is true when Random.Range returns 0 to 2499, a
		// 25% chance, and 10000 or more always passes.
		if(probability >= 10000)
			return true;

		int curr_prob = Random.Range(0, 10000);
		if (curr_prob < probability)
			return true;

		return false;
	}

	// 시간 변환
	public static double ConvertTimeFormatToSec(string timeformat)
	{
		// Returns -1 for empty, unparsable or negative input. For example, "1.02:03:04" parses as
		// 1 day, 2 hours, 3 minutes and 4 seconds, which gives 93784.
		if (timeformat == string.Empty)
			return -1.0;
			
		System.TimeSpan time;
		if (System.TimeSpan.TryParse(timeformat, out time) == true)
		{
			if (time.TotalSeconds < 0)
				return -1.0;
			
			return time.TotalSeconds;
		}

		return -1.0;
	}

	public static System.TimeSpan ConvertSecToTimeSpan(double sec)
	{
		// Negative seconds are clamped to a zero span.
		if (0 > sec)
			return System.TimeSpan.Zero;
		
		return System.TimeSpan.FromSeconds(sec);
	}

	// 간략한 시간 변환 - 1d 1h 5m => 1일 1시간 5분
	public static string ConvertDetailTimeString(double sec)
	{
		System.TimeSpan time = ConvertSecToTimeSpan(sec);
		return ConvertDetailTimeString(time);
	}

	public static string ConvertDetailTimeString(System.TimeSpan time)
	{
		// "TimeFormat" must have at least four comma-separated templates; a missing token throws
		// once its unit is nonzero.
		string time_format = LocalizedContentsString("TimeFormat");
		string[] time_format_tokens = time_format.Split(',');
		
		string timeString = string.Empty;
		// Built from the smallest unit upward, with each larger unit prepended and zero units
		// skipped. 3725 seconds gives the hours, minutes and seconds templates joined with no
		// separator, and a zero span gives an empty string.
		if (time.Seconds > 0)
		{
			timeString = string.Format(time_format_tokens[3], time.Seconds);
		}

		if (time.Minutes > 0)
		{
			timeString = AppendString(new object[] {string.Format(time_format_tokens[2], time.Minutes), timeString});
		}

		if (time.Hours > 0)
		{
			timeString = AppendString(new object[] {string.Format(time_format_tokens[1], time.Hours), timeString});
		}

		if (time.Days > 0)
		{
			timeString = AppendString(new object[] {string.Format(time_format_tokens[0], time.Days), timeString});
		}

		return timeString;
	}

	// 콜론으로 구분된 형태로 표시 ex) 00:10:10 (10분 10초)
	public static string ConvertSimpleTimeString(double sec)
	{
		System.TimeSpan time = ConvertSecToTimeSpan(sec);
		return ConvertSimpleTimeString(time);
	}

	public static string ConvertSimpleTimeString(System.TimeSpan time)
	{
		// Minutes and seconds are always two digits, and hours appear only when nonzero. 3725
		// seconds gives "01:02:05" and 610 gives "10:10". Days are never shown: 90000 seconds
		// gives "01:00:00".
		string time_tostring = "{0:00}";
		string timeString = string.Format(time_tostring, time.Seconds);
		timeString = AppendString(new object[] {string.Format(time_tostring, time.Minutes), ':', timeString});
		if (time.Hours > 0)
		{
			timeString = AppendString(new object[] {string.Format(time_tostring, time.Hours), ':', timeString});
		}

		return timeString;
	}

	public static string ConvertTimesAfterString(System.TimeSpan time)
	{
		string[] time_format_tokens = LocalizedContentsString("TimeFormat").Split(',');

		string timeString = string.Empty;
		// Shows only the largest nonzero unit, so anything under a minute shows 0 minutes. The
		// result goes into the "TimesAfter" template.
		if (time.Days > 0)
		{
			timeString = string.Format(time_format_tokens[0], time.Days);
		}
		else if (time.Hours > 0)
		{
			timeString = string.Format(time_format_tokens[1], time.Hours);
		}
		else
		{
			timeString = string.Format(time_format_tokens[2], time.Minutes);
		}

		return string.Format(LocalizedContentsString("TimesAfter"), timeString);
	}

	public static string ConvertTimesAgoString(System.TimeSpan time)
	{
		string[] time_format_tokens = LocalizedContentsString("TimeFormat").Split(',');

		string timeString = string.Empty;
		// More than seven days uses the fixed "LongTimeAgo" text; exactly seven still shows days.
		if (time.Days > 7)
		{
			return LocalizedContentsString("LongTimeAgo");;
		}
		else if (time.Days > 0)
		{
			timeString = string.Format(time_format_tokens[0], time.Days);
		}
		else if (time.Hours > 0)
		{
			timeString = string.Format(time_format_tokens[1], time.Hours);
		}
		else
		{
			timeString = string.Format(time_format_tokens[2], time.Minutes);
		}

		return string.Format(LocalizedContentsString("TimesAgo"), timeString);
	}

	// 숫자를 콤마로 구분하여 출력
	public static string ConvertNumberForm(float number)
	{
		// N0 rounds to a whole number with the current culture's group separators, so 1234567.8
		// gives "1,234,568" under an English culture.
		string number_tostring = "{0:N0}";
		return string.Format(number_tostring, number);
	}

	// 스프라이트 마크업 전경 또는 배경 지정
	// [sprite "text & image" "sprite_name"]
	public static string SpriteMarkup(string markup)
	{
		return AppendString(new object[] {"[sprite \"", markup, "\"] "});
	}

	// create frustum
	public static Plane[] MakePlaneFrustum(float angle, Vector3 pos, Vector3 forward, Vector3 up)
	{ 
		// The side directions are forward turned about world Y by half the angle each way, so 90
		// gives 45 degrees on each side. There are only three planes, both sides and one through
		// pos with forward as its normal, so the volume has no top, bottom or far limit.
		Vector3 left = Quaternion.Euler(0, -angle / 2.0f, 0) * forward;
		Vector3 right = Quaternion.Euler(0, angle / 2.0f, 0) * forward;

		var planes = new List<Plane>();
		planes.Add(new Plane(pos, pos + up, pos + left));
		planes.Add(new Plane(pos, pos + right, pos + up));
		
		// behind
		planes.Add(new Plane(forward, pos));
		
		return planes.ToArray();
	}

	public static void SetParent(Transform parent, Transform child)
	{
		// Local values are reset after reparenting, so the child sits at the parent's origin with
		// no rotation and unit scale.
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	// 하이라키 토플로지에 있는 모든 오브젝트의 레이어를 변경하는 함수
	public static void SetLayerRecursively(Transform parent, int layer)
	{
		// Sets the parent before recursing, so the whole subtree gets the layer.
		parent.gameObject.layer = layer;
		foreach (Transform child in parent)
		{
			SetLayerRecursively(child, layer);
		}
	}

	// 하이라키 토플로지에 있는 모든 오브젝트의 활성상태를 변경하는 함수
	public static void SetActiveRecursively(Transform parent, bool active)
	{
		// Children are still set even when the parent is being deactivated.
		parent.gameObject.SetActive(active);
		foreach (Transform child in parent)
		{
			SetActiveRecursively(child, active);
		}
	}

	// 하이라키 토플로지에 있는 모든 오브젝트의 렌더러를 변경하는 함수
	public static void SetRendererRecursively(Transform parent, bool active)
	{
		// Objects without a renderer are skipped, but their children are still visited.
		if (null != parent.renderer)
		{
			parent.renderer.enabled = active;
		}

		foreach (Transform child in parent)
		{
			SetRendererRecursively(child, active);
		}
	}

	public static float GetDistanceBetweenController(MoveController a, MoveController b)
	{
		// Distance on the XZ plane between the two controllers' cached transforms.
		Vector3 a_pos = a.CachedTransform.position;
		Vector3 b_pos = b.CachedTransform.position;

		// 2D 포지션으로 구해서 높이차이를 고려하지 않는다
		float distance = Vector2.Distance(new Vector2(a_pos.x, a_pos.z), new Vector2(b_pos.x, b_pos.z));

		return distance;
	}

	// 게임 매니저 한테서 가져온다
	public static GameMgr GetGameManager()
	{
		// Returns null when no object has the tag or the tagged object lacks GameMgr.
		GameObject obj = GameObject.FindWithTag("GameManager");
		if (null != obj)
		{
			GameMgr mgr = obj.GetComponent<GameMgr>();
			if(null != mgr)
			{
				return mgr;
			}
		}

		return null;
	}

	// 텍스쳐 만들어 주는 함수
	public static Texture2D CreateColorTexture(int width, int height, Color color)
	{
		// Every pixel is set one by one, and Apply uploads them; Repeat wrap lets the solid colour
		// tile.
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		if (null != texture)
		{
			texture.wrapMode = TextureWrapMode.Repeat;
			for (int x = 0; x < texture.width; ++x)
			{
				for (int y = 0; y < texture.height; ++y)
				{
					texture.SetPixel(x, y, color);
				}
			}
			
			texture.Apply();

			return texture;
		}

		return null;
	}

	//
	// 재귀적으로 오브젝트 찾아줌
	//
	public static Transform FindRecursively(Transform parent, string name)
	{
		// Checks the direct path first, then searches each child depth-first and returns the first
		// match, or null.
		Transform child = parent.Find(name);
		if (null != child)
			return child;

		foreach( Transform t in parent)
		{
			child = FindRecursively(t, name);
			if (null != child)
				return child;
		}

		return null;
	}

	//
	// 땅바닥 좌표 구하는 함수
	//
	public static Vector3 GetGroundContact(Vector3 position)
	{
		Vector3 pos = position;
		// The ray starts 10 units above and runs 20 units down on the "ground" layer, so it finds
		// ground within 10 units either way. Otherwise the input comes back unchanged.
		pos.y += 10.0f;

		RaycastHit hitInfo;
		int layerMask = 1 << LayerMask.NameToLayer("ground");
		if (Physics.Raycast(pos, -Vector3.up, out hitInfo, 20.0f, layerMask))
		{
			return hitInfo.point;
		}
		
		return position;
	}

	//
	// camera shake
	//
	public static void ShakeCamera(float distance)
	{
		// Every CameraShake that is found gets the same distance and shakes at once.
		CameraShake[] shakeComponent = CameraShake.GetComponents();
		foreach (var component in shakeComponent)
		{
			component.distance = distance;
			component.Shake();
		}
	}

	public static Transform CreateSphere(float radius, Color color)
	{
		GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		if (null != obj)
		{
			// The collider is removed so the marker doesn't take part in physics, and the scale is
			// the diameter.
			Object.Destroy(obj.collider);
			obj.transform.localScale = new Vector3(radius * 2, radius * 2, radius * 2);
			obj.renderer.material = new Material(Shader.Find("Transparent/VertexLit"));
			obj.renderer.material.color = color;

			return obj.transform;
		}

		return null;
	}

	public static Transform CreateCube(float width, float length, float height, Color color)
	{
		GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
		if (null != obj)
		{
			Object.Destroy(obj.collider);
			// Width goes on x, length on y and height on z.
			obj.transform.localScale = new Vector3(width, length, height);
			obj.renderer.material = new Material(Shader.Find("Transparent/VertexLit"));
			obj.renderer.material.color = color;

			return obj.transform;
		}

		return null;
	}

	/// <summary>
	/// 인자로 넘겨지는 모든 string 을 합쳐서 반환해주는 함수
	/// </summary>
	/// <param name="strings"></param>
	/// <returns></returns>
	public static string AppendString(params object[] strings)
	{
		// Each element is appended through its ToString, so chars and numbers mix with strings.
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		foreach (var str in strings)
		{
			builder.Append(str);
		}

		return builder.ToString();
	}

	/// <summary>
	/// 로컬라이징 데이타에서 컨텐츠 가져 오기
	/// </summary>
	/// <param name="keyword"></param>
	/// <returns></returns>
	public static string LocalizedContentsString(string keyword)
	{
		// A missing keyword gives an empty string, which leaves the time formatters with empty
		// templates.
		SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(keyword);
		if (null != data)
		{
			return data.Contents;
		}

		return string.Empty;
	}

	public static string ReviseFloatError(float value, int point)
	{
		// Treats the value as an integer scaled by 10^point. With 1250 and 2, the trailing zero is
		// dropped and the result is "12.5". With 5 and 2, the digits are padded to "005" and the
		// result is "0.05". With 100 and 2, both zeros are dropped, leaving "1".
		string correct = value.ToString();
		
		while(correct.Length <= point)
		{
			correct = correct.Insert(0, "0");
		}

		while(correct.Length > point && point > 0)
		{
			int index = correct.Length - 1;
			if (correct[index].Equals('0'))
			{
				point--;
				correct = correct.Remove(index, 1);
			}
			else
			{
				correct = correct.Insert(correct.Length - point, ".");
				break;
			}
		}
		return correct;
	}

	/// <summary>
	/// 로컬라이징 데이타에서 네임 가져 오기
	/// </summary>
	/// <param name="keyword"></param>
	/// <returns></returns>
	public static string LocalizedNameString(string keyword)
	{
		// Same lookup as LocalizedContentsString, but it returns the Name field.
		SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(keyword);
		if (null != data)
		{
			return data.Name;
		}
		
		return string.Empty;
	}

	public static System.Collections.BitArray ToBitArray(int numeral)
	{
		// Gives 32 bits, with bit 0 the least significant bit of the number.
		return new System.Collections.BitArray(new[] { numeral });
	}

	public static int ToInt(System.Collections.BitArray binary)
	{
		if (binary == null) 
			throw new System.ArgumentNullException("binary");
		// Shorter arrays fill only the low bits of the result.
		if (binary.Length > 32) 
			throw new System.ArgumentException("must be at most 32 bits long");
		
		var result = new int[1];
		binary.CopyTo(result, 0);
		return result[0];
	}
	
	/// <summary>
	/// 불필여한 메모리 정리
	/// </summary>
	public static void OptimizationMemory()
	{
		// Starts Unity's unload of unreferenced assets; the async operation is not waited on.
		Resources.UnloadUnusedAssets();
	}

	// 렌더러가 적용 가능한 모든 컬러 변경
	public static void ChanageColor(GameObject game_object, Color color)
	{
		// Covers the object and its active children. Reading renderer.material gives each renderer
		// its own material instance.
		var renderers = game_object.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			renderer.material.color = color;
		}
	}

	// 테스트용 코드
	public static void DrawForward(Transform tr, Color color)
	{
		Vector3 start = tr.position;
		start.y += 1.0f;

		Vector3 end = start + tr.forward * 3.0f;
	}

	//
	// destroy all child that connected in parent control
	//
	public static void AllRemoveChildControl(this dfControl parent)
	{
		// Always takes index 0, because RemoveControl shrinks Controls, until none are left.
		while (parent.Controls.Count > 0)
		{
			dfControl control = parent.Controls[0];
			parent.RemoveControl(control);
			Object.Destroy(control.gameObject);
		}
	}

	// 모바일 진동 함수
	public static IEnumerator StartVibrate(float left_motor, float right_motor, float delay)
	{
		// Vibrates once, then yields a single frame.
		Handheld.Vibrate();
		yield return null;
	}

	//
	// 오디오 볼륨 설정
	//
	public static void SetVolume()
	{
		var audio_controllers = Object.FindObjectsOfType<AudioController>();
		foreach( var audio_controller in audio_controllers )
		{
			foreach( var audio_category in audio_controller.AudioCategories)
			{
				// Categories whose name contains "BGM" get the music volume, and all others get
				// the general volume.
				if (true == audio_category.Name.Contains("BGM"))
				{
					audio_category.Volume = GameCore.bgmVolume;
				}
				else
				{
					audio_category.Volume = GameCore.etcVolume;
				}
			}
		}
	}

	public static string GetCurrencySymbol(string code)
	{
		// The lookup is case-sensitive, and an unknown code such as "XYZ" is returned as the code
		// itself.
		if (true == Currencies.ContainsKey(code))
			return Currencies[code];

		return code;
	}

	public static string GetItemGradeIcon(int grade)
	{
		// Grades 1 to 9 fall in bands of three and grades 10 to 25 in bands of four; any other
		// grade falls back to the first icon.
		switch (grade)
		{
			case 1:
			case 2:
			case 3: return "BackGround_Grade_01";
			case 4:
			case 5:
			case 6: return "BackGround_Grade_02";
			case 7:
			case 8:
			case 9: return "BackGround_Grade_03";
			case 10:
			case 11:
			case 12:
			case 13: return "BackGround_Grade_04";
			case 14:
			case 15:
			case 16:
			case 17: return "BackGround_Grade_05";
			case 18:
			case 19:
			case 20:
			case 21: return "BackGround_Grade_06";
			case 22:
			case 23:
			case 24:
			case 25: return "BackGround_Grade_07";

		}

		return "BackGround_Grade_01";
	}

	public static Color32 GetItemGradeColor(int grade)
	{
		// Uses the same bands as GetItemGradeIcon, and out-of-range grades get the grey of grades
		// 1 to 3.
		switch (grade)
		{
			case 1:
			case 2:
			case 3: return new Color32(156, 156, 156, 255);
			case 4:
			case 5:
			case 6: return new Color32(255, 255, 255, 255);
			case 7:
			case 8:
			case 9: return new Color32(0, 205, 0, 255);
			case 10:
			case 11:
			case 12:
			case 13: return new Color32(0, 84, 255, 255);
			case 14:
			case 15:
			case 16:
			case 17: return new Color32(148, 0, 211, 255);
			case 18:
			case 19:
			case 20:
			case 21: return new Color32(255, 165, 0, 255);
			case 22:
			case 23:
			case 24:
			case 25: return new Color32(255, 215, 0, 255);

		}

		return new Color32(156, 156, 156, 255);}
}
