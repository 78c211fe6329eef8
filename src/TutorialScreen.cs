/*
 * Shows a fixed series of tutorial textures on the "Background" child sprite and moves one page
 * forward per press of the "BackgroundButton" child. Start fills the page table, resets the sprite
 * UVs to the full texture and shows page 0. ButtonPressed raises TutorialFinished once the pages
 * run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialScreen : MonoBehaviour {
  public event System.Action TutorialFinished;

  MeshRenderer      _backgroundRenderer;
  int               _currentScreenNum;

  Dictionary<int, string> _textureNames = new Dictionary<int, string>();

  void Start() {
    _textureNames[0] = "Tutorial0";
    _textureNames[1] = "Tutorial1";
    _textureNames[2] = "Tutorial2";
    _textureNames[3] = "Tutorial3";

    _backgroundRenderer = UnityUtils.FindChild(gameObject, "Background").GetComponent<MeshRenderer>();

    UnityUtils.FindChild(gameObject, "Background").GetComponent<SimpleSprite>().SetUVs(new Rect (0, 0, 1, 1));

    SetTexture("UI/Textures/"+_textureNames[_currentScreenNum]);
    
    UnityUtils.FindChild(gameObject, "BackgroundButton").GetComponent<ButtonProcessor>().OnButtonPressed += ButtonPressed;
  }

  void SetTexture(string path) {
    Texture2D tex = Resources.Load(path) as Texture2D;
    UnityUtils.FindChild(gameObject, "Background").GetComponent<SimpleSprite>().SetTexture(tex);
  }

  void ButtonPressed() {
    _currentScreenNum ++;
    // The fourth press moves the counter to 4, past the last key (3), so the event fires. Each
    // later press increments the counter again and fires the event again.
    if (_textureNames.ContainsKey (_currentScreenNum))
    {
      SetTexture("UI/Textures/"+_textureNames[_currentScreenNum]);
    }
    else
    {
      LangUtils.InvokeEvent(TutorialFinished);
    }
  }
}
