/// <summary>
/// Defines the 3 buttons available on a dialog popup.
/// </summary>

public enum DialogPopupButton
{
    /// <summary>
    /// Explicit values keep Left 0, Right 1 and Close 2 regardless of order.
    /// </summary>
    Left = 0,
    Right = 1,
    Close = 2
}
