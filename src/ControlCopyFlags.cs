using System;

/// <summary>
/// Defines what portions of a control should be copied.
/// </summary>
public enum ControlCopyFlags
{
    Appearance = 1,      // Whether the control's visual appearance should be copied. Texture coordinates are considered to be appearance parameters.
    /// <summary>
    /// 2&lt;&lt;n equals 1&lt;&lt;(n+1), so Sound is 2, Text 4 and so on up to DragDrop 256; each
    /// flag is a distinct bit.
    /// </summary>
    Sound = (2<<0),       // Whether the control's associated sound(s) should be copied.
    Text = (2<<1),        // Whether the text for the control should be copied.
    Data = (2<<2),        // Whether the indtividual control's logic data should be copied. May be null.
    State = (2<<3),       // Whether the control's state (but not value) should be copied.
    Transitions = (2<<4), // Whether the control's state transition data (which button becomes what on Keyboard tab etc.) should be copied.
    Invocation = (2<<5),  // Whether how the individual control invocates a downstream delegate should be copied (as it may vary).
    Settings=(2<<6),      // Whether settings (such as look direction of billboard controls) should be copied.
    DragDrop=(2<<7),      // Whether the drag drop configuration should be copied.
    /// <summary>
    /// All is 65535, every bit up to bit 15.
    /// </summary>
    All=UInt16.MaxValue   // Whether everything should be copied.
}
