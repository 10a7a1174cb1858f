/*
 * Drives one popup's life. SetPopup stores its data and hides the panel, and Active(true) starts a
 * fade-in after the optional delay. Update then runs whichever fade delegate is set, once per
 * frame. When fade-in reaches full opacity the panel becomes interactive and may schedule its own
 * fade-out. OK or Cancel unbinds the child event bindings, records the answer and fades out. The
 * finished fade-out disables the component, asks PopupMgr to close it and hands the answer to the
 * receiver.
 */
using System;
using UnityEngine;

public class Popup : MonoBehaviour
{
    /// <summary>
    /// Opacity change per second, set to 1 / popupData.fade in SetPopup; a fade of 0.5 gives 2, so
    /// each fade takes half a second.
    /// </summary>
    float deltaOpacity = 1f;

    protected dfPanel panel;

    protected SDataPopup popupData;

    /// <summary>
    /// Per-frame fade step; it is non-null while fading, and Update checks it before any key input.
    /// </summary>
    protected Action Fade;

    Action<bool> receiver;

    /// <summary>
    /// Answer passed to the receiver at the end; it stays false unless OnOK sets it, so a timed
    /// fade-out reports false.
    /// </summary>
    bool receive;

    dfEventBinding[] bindings;

    public SDataPopup PopupData
    {
        get { return popupData; }
    }

    public PopupType PopupType
    {
        get { return popupData.Type; }
    }

    void Start()
    {
        bindings = GetComponentsInChildren<dfEventBinding>();
    }

    /// <summary>
    /// StartPopup calls this by name through Invoke, so its name must stay as it is.
    /// </summary>
    protected void FadeOut()
    {
        panel.IsInteractive = false;
        panel.Opacity = 1f;
        Fade = OnFadeOut;
    }

    protected virtual void FadeIn()
    {
        panel.IsInteractive = false;
        panel.Opacity = 0f;
        Fade = OnFadeIn;
    }

    public virtual void SetData<T>(T data)
    {
        dfLabel[] labels = GetComponentsInChildren<dfLabel>();
        for (int i = 0, size = labels.Length; i < size; ++i)
        {
            dfLabel label = labels[i];
            string name = label.name;
            switch (name)
            {
                // Data that is not a string gives a null key here.
                case "Name":
                    {
                        label.Text = Util.LocalizedNameString(data as string);
                    }
                    break;
                case "Contents":
                    {
                        label.Text = Util.LocalizedContentsString(data as string);
                    }
                    break;
            }
        }
    }

    protected virtual void SetPopupContents()
    {
    }

    public void SetPopup(SDataPopup _popupData, Action<bool> _receiver)
    {
        popupData = _popupData;
        receiver = _receiver;

        panel = GetComponent<dfPanel>();
        deltaOpacity = 1f / popupData.fade;
        panel.Opacity = 0f;
        panel.IsInteractive = false;

        SetPopupContents();
    }

    protected virtual void KeyUpdate()
    {
        if (Input.GetKeyUp(KeyCode.Joystick1Button0))
        {
            OnOK();
        }
        else if (Input.GetKeyUp(KeyCode.Joystick1Button1))
        {
            OnCancel();
        }
    }
    
    void Update()
    {
        if (Fade != null)
        {
            Fade();
        }
        else if (panel != null && panel.IsInteractive)
        {
            KeyUpdate();
        }
    }

    void OnFadeIn()
    {
        panel.Opacity += deltaOpacity * Time.deltaTime;
        if (panel.Opacity >= 1f)
        {
            StartPopup();
        }
    }

    void OnFadeOut()
    {
        panel.Opacity -= deltaOpacity * Time.deltaTime;
        if (panel.Opacity <= 0f)
        {
            EndPopup();
        }
    }
    
    protected virtual void StartPopup()
    {
        Fade = null;
        panel.IsInteractive = true;

        // A duration of zero or less keeps the popup open until OK or Cancel.
        if (popupData.duration > 0f)
        {
            Invoke("FadeOut", popupData.duration);
        }
    }

    void EndPopup()
    {
        Fade = null;

        // Disabling stops Update, so no fade or key handling runs before the object is destroyed.
        enabled = false;
        PopupMgr.ClosePopup(this);

        if (receiver != null)
            receiver(receive);
    }

    public virtual void OnOK()
    {
        // Ignored for INFO popups and while fading, because both fades clear IsInteractive; this
        // also stops repeat presses once the fade-out has begun.
        if (popupData.Type != PopupType.INFO
         && panel.IsInteractive)
        {
            for (int i = 0, length = bindings.Length; i < length; ++i)
            {
                dfEventBinding binding = bindings[i];
                binding.Unbind();
            }

            receive = true;
            FadeOut();
        }
    }

    public virtual void OnCancel()
    {
        // ONE popups also have no cancel, so only OK closes them.
        if (popupData.Type != PopupType.INFO
         && popupData.Type != PopupType.ONE
         && panel.IsInteractive)
        {
            for (int i = 0, length = bindings.Length; i < length; ++i)
            {
                dfEventBinding binding = bindings[i];
                binding.Unbind();
            }

            receive = false;
            FadeOut();
        }
    }

    /// <summary>
    /// Closes at once: there is no fade-out, and the receiver is not called.
    /// </summary>
    public virtual void CancelPopup()
    {
        PopupMgr.ClosePopup(this);
    }
    
    public void Active(bool isActive)
    {
        panel.IsEnabled = isActive;
        panel.IsVisible = isActive;
        panel.IsInteractive = false;

        if (isActive)
        {
            if (popupData.delay > 0f)
            {
                Invoke("FadeIn", popupData.delay);
            }
            else
            {
                FadeIn();
            }
        }
        else
        {
            // Drops any pending delayed FadeIn or timed FadeOut queued with Invoke.
            CancelInvoke();
        }
    }
}
