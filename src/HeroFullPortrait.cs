/*
 * Shows one hero's portrait animation, reports taps on it with that hero's reference id, and can
 * pulse a grey tint over it. SetContent picks the animation and stores the id. The ButtonProcessor
 * press hooked in Awake raises PortraitPressed with that id. Flash starts a countdown that Update
 * turns into a tint that rises and then falls, and the tint is cleared once the countdown runs
 * out.
 */
using System;
using UnityEngine;

public class HeroFullPortrait : MonoBehaviour
{
    private static float flashTime = 1.15f;
    private static float maxSaturation = .5f;

    public GameObject selectionFrame;
    public PackedSprite portrait;
    private float _flashTimeLeft = 0f;

    private string _refID = "None";
    /// <summary>
    /// Starts true, so the frame counts as shown; the setter only toggles visibility when the value
    /// actually changes.
    /// </summary>
    private bool _selected = true;

    public event System.Action<string> PortraitPressed;

    public bool selected
    {
        get { return _selected; }
        set
        {
            if (_selected != value)
            {
                _selected = value;
                UnityUtils.SetVisible(selectionFrame, value);
            }
        }
    }

    void Awake()
    {
        GetComponent<ButtonProcessor>().OnButtonPressed += OnPortraitPressed;
    }

    public void SetContent(string refID)
    {
        ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(refID);
        SetContent(heroRef);
    }

    public void SetContent(ClassHeroRef heroRef)
    {
        // A missing reference stores "None", and PortraitPressed then reports "None".
        _refID = heroRef == null ? "None" : heroRef.id;
        string titlePortrait = heroRef == null ? "None" : heroRef.texturePortrait;
        portrait.PlayAnim(titlePortrait);
    }

    private void OnPortraitPressed()
    {
        LangUtils.InvokeEvent(PortraitPressed, _refID);
    }

    public void Flash()
    {
        _flashTimeLeft = flashTime;
    }


    void Update()
    {
        if (_flashTimeLeft > 0)
        {
            _flashTimeLeft -= Time.deltaTime;

            // The tint follows half a sine wave: with 0.575 s left the sine is 1 and the tint
            // peaks at 0.5, and it is 0 at both ends of the 1.15 s flash.
            float saturation = Mathf.Sin(_flashTimeLeft / flashTime * Mathf.PI) * maxSaturation;
            Color newColour = new Color(saturation, saturation, saturation, 0f);

            portrait.renderer.material.SetColor("_TintColor", newColour);
            if (_flashTimeLeft < 0)
            {
                portrait.renderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
            }
        }
    }
}
