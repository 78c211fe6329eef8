/*
 * Slides its transform between its local position at Start and a position rollDistance away from
 * the chosen screen edge. RollOn and RollOff set a direction and a finish handler. Update then
 * moves rollFactor toward 1 or 0 over rollTime seconds, interpolates the position, and calls the
 * handler when an end is reached.
 */
using UnityEngine;
using System;


public class UIAnimator : MonoBehaviour
{
  public Placement placement;
  public float rollDistance = 100.0f;
  public float rollTime = 0.5f;

  private float rollFactor;
  private bool isRolling;
  private RollDirection rollDirection;
  private Vector3 rollOriginPosition;
  private Vector3 rollOffPosition;
  private Vector3 rollOnPosition;

  private Action finishHandler;

  public enum Placement
  {
    ScreenLeft,
    ScreenRight,
    ScreenTop,
    ScreenBottom    
  }

  private enum RollDirection
  {
    On = 1,
    Off = -1,
  }

  void Start()
  {
    rollOriginPosition = transform.localPosition;
    // The roll-off position is the scene position, and the roll-on position is that position plus
    // the edge offset.
    CaculateTransitionVectors();
  }

  public void RollOn(Action finishHandler)
  {
    rollDirection = RollDirection.On;
    isRolling = true;
    this.finishHandler = finishHandler;
  }

  public void RollOff(Action finishHandler)
  {
    rollDirection = RollDirection.Off;
    isRolling = true;
    this.finishHandler = finishHandler;
  }

  public void Update()
  {
    if (isRolling)
    {
      // Example: with rollTime 0.5 and deltaTime 0.1, rolling on adds 0.2 per frame and reaches 1
      // after five frames. Clamp01 lands exactly on 0 or 1, which the end check below compares
      // against.
      rollFactor = Mathf.Clamp01 (rollFactor + Time.deltaTime / rollTime * (int)rollDirection);
      transform.localPosition = Vector3.Lerp (rollOffPosition, rollOnPosition, rollFactor);
      
      if (rollFactor == 0.0f || rollFactor == 1.0f)
      {
        isRolling = false;
        LangUtils.InvokeEvent(finishHandler);
      }
    }
  }

  public void CaculateTransitionVectors()
  {
    Vector3 transition = Vector3.zero;
    
    switch (placement)
    {
      case Placement.ScreenLeft:
        transition = new Vector3(rollDistance, 0);
        break;
      case Placement.ScreenRight:
        transition = new Vector3(-rollDistance, 0);
        break;
      case Placement.ScreenTop:
        transition = new Vector3(0, -rollDistance);
        break;
      case Placement.ScreenBottom:
        transition = new Vector3(0, rollDistance);
        break;
    }

    rollOffPosition = rollOriginPosition;
    rollOnPosition = rollOriginPosition+transition;
  }
}
