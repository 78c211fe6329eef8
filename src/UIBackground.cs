/*
 * Stretches a nine-piece frame of PackedSprite children to cover the UI screen, once, at Start.
 * For each edge strip it takes the screen size minus the corner pieces at both ends, scales the
 * strip to that length, and shifts it so its centre sits midway between those pieces. CBorder then
 * fills the area inside the four strips' thicknesses. Each shift is added to the child's existing
 * local position, so the result is right when the child starts at the parent's centre.
 */
using UnityEngine;

//======================================================================================================================
// UIBackground : class
//======================================================================================================================

public class UIBackground: MonoBehaviour
{
  void Start()
  {
    float combinedWidth;
    float scale;
    float offset;
    float combinedHeight;
    
    // Example: screen width 1000 with 60 of pieces on the left and 60 on the right gives
    // combinedWidth 880. A 100-wide TBorder scales by 8.8, and the offset is 60 + 440 - 500 = 0.
    // With 80 on the left and 40 on the right, the width is again 880 and the offset is 80 + 440 -
    // 500 = 20, shifting the strip right.
    combinedWidth = UIScreen.GetEZWidth () - ((UnityUtils.FindChild (gameObject, "TL_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "TL_Right").GetComponent <PackedSprite> ().width) + (UnityUtils.FindChild (gameObject, "TR_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "TR_Left").GetComponent <PackedSprite> ().width));
    scale = combinedWidth / UnityUtils.FindChild (gameObject, "TBorder").GetComponent <PackedSprite> ().width;
    offset = ((UnityUtils.FindChild (gameObject, "TL_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "TL_Right").GetComponent <PackedSprite> ().width) + combinedWidth / 2) - (UIScreen.GetEZWidth () / 2);
    
    Transform t = UnityUtils.FindChild (gameObject, "TBorder").transform;
    t.localPosition = t.localPosition + new Vector3(offset, 0, 0);
    t.localScale = new Vector3 (scale, 1, 1);
    
    // Same calculation for the bottom strip, using the bottom corner pieces.
    combinedWidth = UIScreen.GetEZWidth () - ((UnityUtils.FindChild (gameObject, "BL_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "BL_Right").GetComponent <PackedSprite> ().width) + (UnityUtils.FindChild (gameObject, "BR_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "BR_Left").GetComponent <PackedSprite> ().width));
    scale = combinedWidth / UnityUtils.FindChild (gameObject, "BBorder").GetComponent <PackedSprite> ().width;
    offset = ((UnityUtils.FindChild (gameObject, "BL_Corner").GetComponent <PackedSprite> ().width + UnityUtils.FindChild (gameObject, "BL_Right").GetComponent <PackedSprite> ().width) + combinedWidth / 2) - (UIScreen.GetEZWidth () / 2);

    t = UnityUtils.FindChild (gameObject, "BBorder").transform;
    t.localPosition = t.localPosition + new Vector3(offset, 0, 0);
    t.localScale = new Vector3 (scale, 1, 1);
    
    // The vertical strips use the top pieces as the starting edge. The offset is measured downward
    // from the top, so it is applied below as -offset on y.
    combinedHeight = UIScreen.GetEZHeight () - ((UnityUtils.FindChild (gameObject, "TL_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "TL_Bottom").GetComponent <PackedSprite> ().height) + (UnityUtils.FindChild (gameObject, "BL_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "BL_Top").GetComponent <PackedSprite> ().height));
    scale = combinedHeight / UnityUtils.FindChild (gameObject, "LBorder").GetComponent <PackedSprite> ().height;
    offset = ((UnityUtils.FindChild (gameObject, "TL_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "TL_Bottom").GetComponent <PackedSprite> ().height) + combinedHeight / 2) - (UIScreen.GetEZHeight () / 2);
    
    t = UnityUtils.FindChild (gameObject, "LBorder").transform;
    t.localPosition = t.localPosition + new Vector3(0, -offset, 0);
    t.localScale = new Vector3 (1, scale, 1);
    
    combinedHeight = UIScreen.GetEZHeight () - ((UnityUtils.FindChild (gameObject, "TR_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "TR_Bottom").GetComponent <PackedSprite> ().height) + (UnityUtils.FindChild (gameObject, "BR_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "BR_Top").GetComponent <PackedSprite> ().height));
    scale = combinedHeight / UnityUtils.FindChild (gameObject, "RBorder").GetComponent <PackedSprite> ().height;
    offset = ((UnityUtils.FindChild (gameObject, "TR_Corner").GetComponent <PackedSprite> ().height + UnityUtils.FindChild (gameObject, "TR_Bottom").GetComponent <PackedSprite> ().height) + combinedHeight / 2) - (UIScreen.GetEZHeight () / 2);
    
    t = UnityUtils.FindChild (gameObject, "RBorder").transform;
    t.localPosition = t.localPosition + new Vector3(0, -offset, 0);
    t.localScale = new Vector3 (1, scale, 1);
    
    // The thicknesses come from each strip's unstretched axis: height for the top and bottom
    // strips, width for the side strips.
    float offy = UnityUtils.FindChild (gameObject, "TBorder").GetComponent <PackedSprite> ().height;
    float offx = UnityUtils.FindChild (gameObject, "RBorder").GetComponent <PackedSprite> ().width;
    float offy2 = UnityUtils.FindChild (gameObject, "BBorder").GetComponent <PackedSprite> ().height;
    float offx2 = UnityUtils.FindChild (gameObject, "LBorder").GetComponent <PackedSprite> ().width;
    
    float width = UIScreen.GetEZWidth () - (offx2 + offx);
    float height = UIScreen.GetEZHeight () - (offy + offy2);
    
    float scaleX2 = width / UnityUtils.FindChild (gameObject, "CBorder").GetComponent <PackedSprite> ().width;
    float scaleY2 = height /  UnityUtils.FindChild (gameObject, "CBorder").GetComponent <PackedSprite> ().height;
    
    // Example: on a 1000x600 screen with side thicknesses 30 and 30, the top at 40 and the bottom
    // at 20, width is 940 and offsetX2 = 30 + 470 - 500 = 0. Height is 540 and offsetY2 = 40 + 270
    // - 300 = 10, applied as -10 on y.
    float offsetX2 = offx2 + width / 2 - UIScreen.GetEZWidth () / 2;
    float offsetY2 = offy + height / 2 - UIScreen.GetEZHeight () / 2;
    
    Transform transform = UnityUtils.FindChild (gameObject, "CBorder").transform;
    transform.localScale = new Vector3 (scaleX2, scaleY2, 1);
    transform.localPosition = transform.localPosition + new Vector3 (offsetX2, -offsetY2, 0);
  }
}
