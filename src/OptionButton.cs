/*
 * A button that opens and closes a panel of cheat buttons and pauses the game while it is open by
 * setting Time.timeScale to 0. AddButton creates a cheat button under the "OptionsAnchor" object
 * and records it with its label. Switch toggles their active state along with the time scale.
 * Start leaves the panel closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionButton : UIButtonController
{
    private GameObject _optionsAnchor;
    
    public GameObject optionsAnchor    
    {
        get
        {
            // Finds the anchor by name and caches it; the search repeats on each access until an
            // object is found.
            return null == _optionsAnchor ? _optionsAnchor = GameObject.Find("OptionsAnchor") : _optionsAnchor;
        }
    }

    bool _open;
    List<GameObject> _panelObjects;

    protected override void OnButtonPressed(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Switch();
        }        
    }

    void AddButton(Vector3 position, CheatType cheatType, string text)
    {
        GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hud/CheatButton");
        go.transform.parent = optionsAnchor.transform;
        // Raised 1400 units and set at depth 50 relative to the anchor.
        position.y += 1400;
        position.z = 50;
        go.transform.localPosition = position;

        CheatUI cuiUI = go.AddComponent<CheatUI>();
        SpriteText spriteText = go.GetComponentInChildren<SpriteText>();
        spriteText.Text = text;
        spriteText.characterSpacing = 0.8f;
        cuiUI.type = cheatType;
        cuiUI.optionButton = this;
        // The button and its label are both recorded, so Switch hides and shows both.
        _panelObjects.Add(go);
        _panelObjects.Add(spriteText.gameObject);
    }

    protected override void Start()
    {
        base.Start();
        
        _panelObjects = new List<GameObject>();
        
        Vector3 pos = this.transform.localPosition;
        
        pos.z = 100.0f;
        this.transform.localPosition = pos;

        // Set to true so the Switch call flips it to false: the panel starts hidden with timeScale
        // 1.
        _open = true;
        Switch();
    }

    public void Switch()
    {
        _open = !_open;

        if (_open)
        {
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }

        foreach (GameObject go in _panelObjects)
        {
            go.active = _open;
        }
    }

    /// <summary>
    /// Restores timeScale to 1 if the button is destroyed while the panel is open, so the game does
    /// not stay paused.
    /// </summary>
    void OnDestroy()
    {
        if (_open)
        {
            Time.timeScale = 1.0f;
        }
    }
}
