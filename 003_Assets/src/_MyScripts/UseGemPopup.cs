using UnityEngine;

// The USEGEM popup: its callers pass the title, the contents and the gem price as they are shown.
public class UseGemPopup : Popup
{
    public override void SetData<T>(T data)
    {
        string[] texts = data as string[];
        if (texts == null)
        {
            base.SetData<T>(data);
            return;
        }

        dfLabel[] labels = GetComponentsInChildren<dfLabel>();
        for (int i = 0, size = labels.Length; i < size; ++i)
        {
            switch (labels[i].name)
            {
                case "Name":
                    labels[i].Text = texts[0];
                    break;
                case "Contents":
                    labels[i].Text = texts[1];
                    break;
                case "Price":
                    labels[i].Text = texts[2];
                    break;
            }
        }
    }
}
