/*
 * Inspector-set start-up options for the UI context: two flags, the screen to open first, a hero
 * id and an inventory slot, defaulting to empty or NONE.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// UIContextStartUpProfile
//----------------------------------------------------------------------------- 

public class UIContextStartUpProfile : ContextStartUpProfile
{
  public bool debugStore;
  public bool fastExit;
  public string screenNameToStart = string.Empty;
  public string currentClassHeroId = string.Empty;
  public ItemSlotGUI currentInventorySlot = ItemSlotGUI.NONE;
}
