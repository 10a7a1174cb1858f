/// <summary>
/// Prologue popup that writes data.ToString() into its first child label and treats Cancel as OK.
/// </summary>
public class ProloguePopup : Popup
{
    public override void SetData<T>(T data)
    {
        dfLabel contentLabel = GetComponentInChildren<dfLabel>();
        contentLabel.Text = data.ToString();
    }

    public override void OnCancel()
    {
        OnOK();
    }
}
