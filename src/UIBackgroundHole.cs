/*
 * Sprite whose mesh is a 4x4 vertex grid with the centre cell left out, giving a frame with a
 * hole. The border fields set where the inner grid lines fall, so border widths stay fixed as
 * width and height change. UVs map each vertex in proportion across the sprite's texture region,
 * inset by bleedCompensation texels. The drag-drop, control and UI-object interface members are
 * empty methods or plain auto-properties, and GetControl returns the sprite itself.
 */
using UnityEngine;

//--------------------------------------------------------------------------------------
// UIBackgroundHole : class
//--------------------------------------------------------------------------------------
public class UIBackgroundHole : PackableSprite, IUIObject, IEZDragDrop
{
  #region UIBackgroundHole specific fields

  public float borderLeft;
  public float borderRight;
  public float borderTop;
  public float borderBottom;
  public float bleedCompensation = 2;

  #endregion

  #region UIBackgroundHole overrided methods

  protected override void CalculateVertices(Vector3[] vertices)
  {
    // Vertex index is column*4 + row. Entries i, i+4, i+8 and i+12 set the x of the four columns
    // (0, borderLeft, width-borderRight, width). Entries io..io+3 set the y of the four rows (0,
    // borderBottom, height-borderTop, height).
    for (int i = 0; i < 4; i++)
    {
      vertices[i + 0].x = 0.0f;
      vertices[i + 4].x = borderLeft;
      vertices[i + 8].x = width - borderRight;
      vertices[i + 12].x = width;
      
      int io = i * 4;
      
      vertices[io + 0].y = 0.0f;
      vertices[io + 1].y = borderBottom;
      vertices[io + 2].y = height - borderTop;
      vertices[io + 3].y = height;
    }
  }

  protected override void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
  {
    // A zero width or height would divide by zero below, so the UVs are left as they are.
    if (width * height == 0) 
    {
      return;
    }
    
    // Example: bleedCompensation 2, a texture 256 texels wide and a region width of 0.5 give bcU =
    // 2/256*0.5 = 0.00390625. U starts that far inside the region's left edge, and uScale shrinks
    // the span by twice that amount.
    float bcU = bleedCompensation / textureSize.x * _uvs.width;
    float bcV = bleedCompensation / textureSize.y * _uvs.height;
    float U = _uvs.x + bcU;
    float V = _uvs.y + bcV;
    float uScale = _uvs.width - bcU * 2;
    float vScale = _uvs.height - bcV * 2;
    
    for (int i = 0; i < _numVertices; i++)
    {
      uvs[i].x = vertices[i].x / width * uScale + U;
      uvs[i].y = vertices[i].y / height * vScale + V;
    }
  }

  protected override void CalculateTriangles(int[] triangles)
  {
    int i = 0, iv;
    // (16 + 2) / 2 = 9 passes, one per grid cell. Cell 4 is the centre and is skipped, leaving the
    // hole, so eight quads make 16 triangles. iv = r + r/3 skips each column's top vertex: cells
    // 0-2 start at 0-2, cells 3-5 at 4-6 and cells 6-8 at 8-10. Each quad uses iv, iv+1, iv+4 and
    // iv+5.
    for (int r = 0; r < (_numTriangles + 2) / 2; r++)
    {
      if (r != 4)
      {
        iv = r + r / 3;
        triangles[i++] = iv;
        triangles[i++] = iv + 1;
        triangles[i++] = iv + 4;
        
        triangles[i++] = iv + 4;
        triangles[i++] = iv + 1;
        triangles[i++] = iv + 5;
      }
    }
  }

  protected override void GetMeshParams()
  {
    // 16 vertices match the 4x4 grid. 16 triangles match the eight quads and set the loop bound in
    // CalculateTriangles.
    _numVertices = 16;
    _numTriangles = 16;
  }

  #endregion

  #region DragDrop

  public object Data
  {
    get;
    set;
  }
  
  public LayerMask DropMask
  {
    get;
    set;
  }

  public bool IsDraggable 
  { 
    get;
    set;
  }

  public float DragOffset 
  { 
    get;
    set;
  }
  
  public EZAnimation.EASING_TYPE CancelDragEasing
  { 
    get;
    set;
  }

  public float CancelDragDuration 
  { 
    get;
    set;
  }

  public bool IsDragging 
  { 
    get;
    set;
  }
  
  public GameObject DropTarget 
  { 
    get;
    set;
  }

  public bool DropHandled
  { 
    get;
    set;
  }

  public void DragUpdatePosition(POINTER_INFO ptr)
  {}

  public void CancelDrag()
  {}

  public void OnEZDragDrop_Internal(EZDragDropParams parms) 
  {}

  public void AddDragDropDelegate(EZDragDropDelegate del) 
  {}

  public void RemoveDragDropDelegate(EZDragDropDelegate del) 
  {}

  public void SetDragDropDelegate(EZDragDropDelegate del) 
  {}

  public void SetDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del) 
  {}

  public void AddDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del) 
  {}

  public void RemoveDragDropInternalDelegate(EZDragDropHelper.DragDrop_InternalDelegate del) 
  {}

  public EZDragDropHelper.DragDrop_InternalDelegate GetDragDropInternalDelegate() 
  {
    return null;
  }

  #endregion

  #region IEZControl

  public void OnInput (POINTER_INFO ptr)
  {}

  public bool controlIsEnabled
  {
    get;
    set;
  }

  public bool DetargetOnDisable
  {
    get;
    set;
  }

  public IUIObject GetControl(ref POINTER_INFO ptr)
  {
    return this;
  }

  #endregion

  #region UIObject

  public IUIContainer Container
  {
    get;
    set; 
  }
  
  public bool RequestContainership(IUIContainer cont)
  {
    return false;
  }
  
  public bool GotFocus()
  {
    return false;
  }

  public void SetInputDelegate(EZInputDelegate del) {}
  public void AddInputDelegate(EZInputDelegate del) {}  
  public void RemoveInputDelegate(EZInputDelegate del) {}

  GameObject IUIObject.gameObject
  {
    get
    {
      return base.gameObject;
    }
  }

  Transform IUIObject.transform
  {
    get
    {
      return base.transform;
    }
  }

  string IUIObject.name
  {
    get
    {
      return base.name;
    }
  }

  public void SetValueChangedDelegate(EZValueChangedDelegate del) {}
  public void AddValueChangedDelegate(EZValueChangedDelegate del) {}
  public void RemoveValueChangedDelegate(EZValueChangedDelegate del) {}

  #endregion
}
