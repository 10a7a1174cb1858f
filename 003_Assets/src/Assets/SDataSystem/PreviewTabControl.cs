/*
 * Shows a spawned model of the player in a dedicated camera, dressed in the equipped items or in
 * previewed items mixed with them, and lets a touch drag spin it. Select turns on the camera and
 * the is_view flag, and Unselect despawns the model and turns both off. Mouse down stores the
 * touch position; each Update while viewing rotates the model around Y by the horizontal finger
 * movement since the last frame, until mouse up sets the stored position back to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class PreviewTabControl : TabControl
{
    public DummySpawner spawner;
    public Camera previewCamera;

    /// <summary>
    /// Gates Update, so dragging does nothing while the tab is not shown.
    /// </summary>
    private bool is_view = false;

    /// <summary>
    /// Vector2.zero means no drag is in progress.
    /// </summary>
    private Vector2 input_pos = new Vector2 ();
    protected Transform character;

    void Awake ()
    {
        // Input events come from the dfControl on the same GameObject.
        dfControl con = GetComponent<dfControl> ();
        con.MouseDown += OnMouseDown;
        con.MouseUp += OnMouseUp;
    }

    public override void Select ()
    {
        base.Select ();
        is_view = true;
        previewCamera.enabled = true;
    }

    public virtual void RespawnPreview (Dictionary<ItemType, SecureSDataItem> items)
    {
        // The previous model is removed before a new one is built.
        spawner.Despawn ();

        List<SecureSDataItem> data_items = new List<SecureSDataItem> ();
        List<SecureSDataItem> equipped_items = Player.Instance.InvenMgr.GetEquippedItemsData ();

        for (int i = 0, max = equipped_items.Count; i < max; ++i) {
            SecureSDataItem equipped_item = equipped_items[i];
            // The equipped weapon is replaced by the first previewed weapon found in the order
            // Blade, Gauntlet, Lance, Shackle; equipped armor is replaced by a previewed item of
            // the same Type. Equipped items of other categories are left off the model, and
            // previewed items with no matching equipped piece are not shown.
            if (equipped_item.Category == ItemCategory.Weapon) {
                if (items.ContainsKey (ItemType.Blade)) {
					data_items.Add (items [ItemType.Blade]);
				} else if (items.ContainsKey (ItemType.Gauntlet)) {
					data_items.Add (items [ItemType.Gauntlet]);
				} else if (items.ContainsKey (ItemType.Lance)) {
					data_items.Add (items [ItemType.Lance]);
				} else if (items.ContainsKey (ItemType.Shackle)) {
					data_items.Add (items [ItemType.Shackle]);
				} else {
					data_items.Add (equipped_item);
				}
            } else if (equipped_item.Category == ItemCategory.Armor) {
                if (items.ContainsKey (equipped_item.Type)) {
                    data_items.Add (items[equipped_item.Type]);
                } else {
                    data_items.Add (equipped_item);
                }
            }
        }

        spawner.SetItems (data_items);
        // Kept so RotatePreview can turn the spawned model.
        character = spawner.Spawn ().transform;
    }

    public virtual void Respawn ()
    {
        spawner.Despawn ();
        spawner.SetItems (Player.Instance.InvenMgr.GetEquippedItemsData ());
        character = spawner.Spawn ().transform;
    }

    public override void Unselect ()
    {
        spawner.Despawn ();
        is_view = false;
        previewCamera.enabled = false;
    }

    protected void OnMouseDown (dfControl control, dfMouseEventArgs args)
    {
        // With no touch this stores zero, so a mouse-only press starts no drag.
        input_pos = GetInputPosition ();
    }

    protected void OnMouseUp (dfControl control, dfMouseEventArgs args)
    {
        input_pos = Vector2.zero;
    }

    void Update ()
    {
        if (!is_view) {
            return;
        }
        if (input_pos != Vector2.zero) {
            Vector2 current_pos = GetInputPosition ();
            // Delta is previous minus current, e.g. a finger moving 10 pixels right gives x = -10
            // and lowers the yaw by 10 degrees.
            this.RotatePreview (input_pos - current_pos);
            input_pos = current_pos;
        }
    }

    private Vector2 GetInputPosition ()
    {
        Vector2 pos = Vector2.zero;
        if (Input.touchCount > 0) {
            pos = Input.GetTouch (0).position;
        }
        return pos;
    }

    private void RotatePreview (Vector2 delta_pos)
    {
        // Rotation is rebuilt from the Y angle alone, so any tilt around X or Z is dropped.
        this.character.localRotation = Quaternion.AngleAxis (this.character.localRotation.eulerAngles.y + delta_pos.x, Vector3.up);
    }
}
