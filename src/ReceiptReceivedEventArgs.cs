using System;

/// <summary>
/// A receipt event of the store; IsQueried tells a purchase found by a query of owned items.
/// </summary>
public class ReceiptReceivedEventArgs : EventArgs
{
    public Receipt Receipt { get; private set; }
    public bool IsQueried { get; private set; }

    public ReceiptReceivedEventArgs(Receipt receipt, bool isQueried)
    {
        Receipt = receipt;
        IsQueried = isQueried;
    }
}
