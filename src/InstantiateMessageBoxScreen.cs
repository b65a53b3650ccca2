/// <summary>The answers of the native message box, as the dialog's event data carries them.</summary>
public class InstantiateMessageBoxScreen
{
    public enum ReturnValue
    {
        Confirm,
        Cancel
    }
}
