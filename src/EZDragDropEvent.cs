/// <summary>
/// The event that's being sent to the control that receives DRAG_ENTER and DRAG_OVER messages.
/// </summary>
public enum EZDragDropEvent
{
    /// <summary>
    /// The startup event, i.e. the drag drop process has started. Follows PerformDragDrop() call.
    /// </summary>
    Begin,

    /// <summary>
    /// The drag drop process is going, this is the update event.
    /// </summary>
    Update,
    
    /// <summary>
    /// Drag enter event, i.e. drag entered a new valid EZDragDrop control.
    /// </summary>
    DragEnter,

    /// <summary>
    /// Drag exit event, i.e. drag has left an EZDragDrop control it entered earlier.
    /// </summary>
    DragExit,
    
    /// <summary>
    /// Drag has been cancelled - this is the first event sent on the event of cancellation.
    /// </summary>
    Cancelled,

    /// <summary>
    /// This event is sent to the draggable source informing it that drag drop operation has been finished by cancel.
    /// 
    /// Use it to suppress pick up events, etc.
    /// </summary>
    CancelDone,

    /// <summary>
    /// Drag finished with a drop onto a valid EZDragDrop target.
    /// </summary>
    Dropped
};
