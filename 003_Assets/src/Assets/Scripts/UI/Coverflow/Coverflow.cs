/*
 * Lays out a panel's child controls as a horizontal row that slides left and right, scaling and
 * fading each item by its distance from the panel's middle. Drags add to a momentum vector and
 * shift an animated row offset. When momentum fades or the row leaves its bounds, the row
 * recenters on the nearest child, and that child becomes the selected index. While playing, Update
 * places every item from the offset; in the editor the children are simply set side by side.
 */
using System;
using UnityEngine;

public class Coverflow : MonoBehaviour
{
	private int selectedIndex;

	[SerializeField]
	private dfPanel container;

	private dfList<dfControl> controls;

	private dfAnimatedFloat currentX;

	public int itemWidth = 400;

	public int itemHeight = 700;

	public float time = 0.33f;

	public int spacing = 10;

	[SerializeField]
	protected AnimationCurve opacityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	private Vector2 scrollMomentum = Vector2.zero;

	private Vector2 touchStartPosition;

	private bool isMouseDown;

	private float list_width;

	private float limit;

	private bool recenter;

	public event ValueChangedEventHandler<int> SelectedIndexChanged;

	public dfControl GetSelectedControl()
	{
		if (controls.Count > selectedIndex)
		{
			return controls[selectedIndex];
		}
		return null;
	}

	public void Reset()
	{
		// Clearing the offset makes updateSlides build a fresh animation that starts at 0.
		currentX = null;
		// Setting -1 first makes setSelectedIndex(0) see a change, so listeners are told even if
		// the index was already 0.
		selectedIndex = -1;
		setSelectedIndex(0);
		updateSlides();
	}

	public void OnEnable()
	{
		container = GetComponent<dfPanel>();
		container.Pivot = dfPivotPoint.MiddleCenter;
		container.ControlAdded += container_ControlCollectionChanged;
		container.ControlRemoved += container_ControlCollectionChanged;
		controls = new dfList<dfControl>(container.Controls);
		// This is the span of the row, with one spacing per item; for example 3 items of width 400
		// and spacing 10 give 1230.
		list_width = (float)(itemWidth + spacing) * (float)controls.Count;
		// This is the panel's right edge: its bounds center plus half its width.
		limit = container.GetBounds().center.x + container.Width / 2f;
		dfControl control = GetComponent<dfControl>();
		control.MouseDown += OnMouseDown;
		control.DragStart += OnDragStart;
		control.MouseMove += OnMouseMove;
		control.MouseUp += OnMouseUp;
		control.MouseEnd += OnMouseUp;
	}

	public void OnDisable()
	{
		if (container != null)
		{
			container.ControlAdded -= container_ControlCollectionChanged;
			container.ControlRemoved -= container_ControlCollectionChanged;
			dfControl dfControl2 = GetComponent<dfControl>();
			dfControl2.MouseDown -= OnMouseDown;
			dfControl2.DragStart -= OnDragStart;
			dfControl2.MouseMove -= OnMouseMove;
			dfControl2.MouseUp -= OnMouseUp;
			dfControl2.MouseEnd -= OnMouseUp;
		}
	}

	private void Update()
	{
		if (controls == null || controls.Count == 0)
		{
			setSelectedIndex(0);
			return;
		}
		if (!isMouseDown && scrollMomentum.magnitude > 10f)
		{
			currentX -= scrollMomentum.x;
			// Momentum keeps the row moving only while the row still straddles limit. Each frame
			// it decays by 0.95 minus the frame time, about 0.933 at 60 fps. Otherwise it stops
			// and a recenter is asked for.
			if (currentX.Value < limit && currentX.Value + list_width > limit)
			{
				scrollMomentum *= 0.95f - Time.deltaTime;
			}
			else
			{
				recenter = true;
				scrollMomentum = Vector2.zero;
			}
		}
		else if (!isMouseDown && scrollMomentum != Vector2.zero)
		{
			scrollMomentum = Vector2.zero;
			recenter = true;
		}
		// Recentering selects the closest child, and updateSlides then rebuilds the animation
		// toward that child's target.
		if (recenter)
		{
			CenterOnChild();
		}
		if (Application.isPlaying)
		{
			updateSlides();
		}
		else
		{
			layoutSlidesForEditor();
		}
	}

	private void CenterOnChild()
	{
		dfControl dfControl2 = findClosestItemToCenter();
		if (dfControl2 != null)
		{
			setSelectedIndex(controls.IndexOf(dfControl2));
		}
	}

	public void OnMouseDown(dfControl control, dfMouseEventArgs args)
	{
		touchStartPosition = args.Position;
		isMouseDown = true;
	}

	public void OnDragStart(dfControl control, dfDragEventArgs args)
	{
		if (args.Used)
		{
			isMouseDown = false;
		}
	}

	public void OnMouseUp(dfControl control, dfMouseEventArgs args)
	{
		isMouseDown = false;
	}

	public void OnMouseMove(dfControl control, dfMouseEventArgs args)
	{
		if (args is dfTouchEventArgs || isMouseDown)
		{
			// A 5-unit dead zone from the press point keeps taps from scrolling.
			if (!args.Used && (args.Position - touchStartPosition).magnitude > 5f)
			{
				// x is negated because Update subtracts momentum, so a drag to the right still
				// moves the row to the right.
				Vector2 vector = args.MoveDelta.Scale(-1f, 1f);
				dfGUIManager gUIManager = container.GetManager();
				Vector2 screenSize = gUIManager.GetScreenSize();
				Camera renderCamera = gUIManager.RenderCamera;
				// Converts the pixel delta into GUI units by the ratio of screen size to camera
				// pixels.
				vector.x = screenSize.x * (vector.x / (float)renderCamera.pixelWidth);
				vector.y = screenSize.y * (vector.y / (float)renderCamera.pixelHeight);
				// Averaging with the previous momentum smooths jitter between move events.
				scrollMomentum = (scrollMomentum + vector) * 0.5f;
				if (currentX != null && currentX.Value < limit && currentX.Value + list_width > limit)
				{
					currentX += args.MoveDelta.x;
				}
				args.Use();
			}
		}
	}

	private void container_ControlCollectionChanged(dfControl panel, dfControl child)
	{
		// The list and the sizes are rebuilt from the panel's current children whenever one is
		// added or removed.
		controls = new dfList<dfControl>(panel.Controls);
		updateSlides();
		list_width = (float)(itemWidth + spacing) * (float)controls.Count;
		limit = container.GetBounds().center.x + container.Width / 2f;
	}

	private void setSelectedIndex(int value)
	{
		// Only a real change raises the event and the signal.
		if (value != selectedIndex)
		{
			selectedIndex = value;
			if (this.SelectedIndexChanged != null)
			{
				this.SelectedIndexChanged(this, value);
			}
			gameObject.Signal("OnSelectedIndexChanged", this, value);
		}
	}

	private dfControl findClosestItemToCenter()
	{
		float num = float.MaxValue;
		dfControl result = null;
		for (int i = 0; i < controls.Count; i++)
		{
			dfControl dfControl2 = controls[i];
			// Uses squared world distance; with <=, a tie goes to the later child.
			float sqrMagnitude = (dfControl2.transform.position - container.transform.position).sqrMagnitude;
			if (sqrMagnitude <= num)
			{
				num = sqrMagnitude;
				result = dfControl2;
			}
		}
		return result;
	}

	private void layoutSlidesForEditor()
	{
		dfList<dfControl> controls = container.Controls;
		int num = 0;
		float num2 = (container.Height - (float)itemHeight) * 0.5f;
		for (int i = 0; i < controls.Count; i++)
		{
			controls[i].RelativePosition = new Vector3(num, num2);
			num += itemWidth + Mathf.Max(0, spacing);
		}
	}

	private void updateSlides()
	{
		// Builds the animation once: from the current offset to the selected item's target over
		// time seconds. Clearing recenter stops it from being rebuilt every frame.
		if (currentX == null || recenter)
		{
			float num = ((currentX != null) ? ((float)currentX) : 0f);
			currentX = new dfAnimatedFloat(num, calculateTargetPosition(), time)
			{
				EasingType = dfEasingType.SineEaseOut
			};
			recenter = false;
		}
		// Centers items vertically; for example a height of 800 with itemHeight 700 gives 50.
		float num2 = (container.Height - (float)itemHeight) * 0.5f;
		Vector3 vector = new Vector3(currentX, num2);
		int count = controls.Count;
		for (int i = 0; i < count; i++)
		{
			dfControl dfControl2 = controls[i];
			dfControl2.RelativePosition = vector;
			dfControl2.Pivot = dfPivotPoint.MiddleCenter;
			if (Application.isPlaying)
			{
				float num3 = calcScale(vector.x);
				dfControl2.transform.localScale = Vector3.one * num3;
				dfControl2.Opacity = calcItemOpacity(vector.x);
			}
			else
			{
				dfControl2.transform.localScale = Vector3.one;
				dfControl2.transform.localRotation = Quaternion.identity;
			}
			vector.x += itemWidth + spacing;
		}
	}

	private float calcScale(float offset)
	{
		// num is the x of a centered item. Distance is measured against the whole row size; in a
		// 1230-wide row, an item 615 away gives 0.5, which is raised to the 0.85 minimum.
		float num = (container.Width - (float)itemWidth) * 0.5f;
		float num2 = Mathf.Abs(num - offset);
		int totalSize = getTotalSize();
		return Mathf.Max(1f - num2 / (float)totalSize, 0.85f);
	}

	private float calcItemOpacity(float offset)
	{
		float num = (container.Width - (float)itemWidth) * 0.5f;
		float num2 = Mathf.Abs(num - offset);
		int totalSize = getTotalSize();
		float time = num2 / (float)totalSize;
		// With the default linear curve, opacity falls from 1 at the middle in proportion to the
		// distance fraction.
		return 1f - opacityCurve.Evaluate(time);
	}

	private int getTotalSize()
	{
		int num = controls.Count;
		return num * itemWidth + Mathf.Max(num, 0) * spacing;
	}

	private float calculateTargetPosition()
	{
		float num = (container.Width - (float)itemWidth) * 0.5f;
		// Puts the selected item in the middle; for example width 1000 and index 2 give 300 - 800
		// - 20 = -520.
		float num2 = num - (float)selectedIndex * itemWidth;
		if (selectedIndex > 0)
		{
			num2 -= (float)(selectedIndex * spacing);
		}
		return num2;
	}
}
