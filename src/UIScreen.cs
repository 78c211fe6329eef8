/*
 * Base for UI screens. It loads the screen prefab under the UI camera, activates or freezes it on
 * StartUp and Shutdown, toggles the shared background's link button for the screen, and forwards
 * the current hero. Hero changes that arrive while the screen is stopped are held and applied at
 * the next StartUp. The static helpers lay out two UI columns of fixed width in a virtual space
 * 1280 high, and split the spare width 0.4, 0.2 and 0.4 between the left margin, the gap and the
 * right margin.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public abstract class UIScreen
{
    public const float EZ_CAMERA_SIZE = 640.0f;

    private bool _started = false;
    
    /// <summary>
    /// Holds the names of every constructed screen and is shared by all instances; a set, so
    /// repeated names are stored once.
    /// </summary>
    private static HashSet<string> _screensNames;
    public abstract string Name();
    protected UIContext _context { get; private set; }

    //temporary property for queue if CurrentHeroChanged call before SetCurrentHero
    private Hero waitingHero;

    protected GameObject _screenPrefab;
    public GameObject screenPrefab { get { return _screenPrefab; } }

    

    public UIScreen(UIContext context)
    {
        _context = context;
        if(_screensNames == null)
        {
            _screensNames = new HashSet<string>();
        }
        // Name() is called from the constructor, so overrides must not rely on fields set by the
        // derived constructor.
        _screensNames.Add(Name());
    }
    public static float uiColumnWidth = 848.0f;
    public static float sideProportion = 0.4f;
    public static float middleProportion = 0.2f;

    public virtual void Init(Transform uiCamera)
    {
        // Loads the gui scene first when another scene is active.
        if (Application.loadedLevelName != "gui") { Application.LoadLevel("gui"); }
        _screenPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + PrefabName());
        _screenPrefab.transform.parent = uiCamera;
        _screenPrefab.transform.localPosition = Vector3.zero;
    }

    public virtual void Destroy()
    {
        if (_screenPrefab != null)
        {
            GameObject.Destroy(_screenPrefab);
            _screenPrefab = null;
        }
    }

    public virtual void StartUp()
    {
        Freezer freezer = _screenPrefab.GetComponent<Freezer>();
        if (freezer != null)
        {
            freezer.freezed = false;
        }
        else
        {
            _screenPrefab.SetActiveRecursively(true);
        }
        
        _started = true;
        // Passes the held hero, possibly null, so each start-up reapplies it.
        SetCurrentHero(waitingHero);
        ToScreenButton tsButton = _context.sharedBackground.GetToScreenButton(this.Name());
        if (tsButton != null)
        {
            // The link button to this screen is deactivated while the screen is shown, and
            // Shutdown reactivates it.
            tsButton.isActive = false;
        }
    }

    public virtual void Shutdown()
    {
        Freezer freezer = _screenPrefab.GetComponent<Freezer>();
        if (freezer != null)
        {
            freezer.freezed = true;
        }
        else
        {
            _screenPrefab.SetActiveRecursively(false);
        }

        _started = false;
        ToScreenButton tsButton = _context.sharedBackground.GetToScreenButton(this.Name());
        if (tsButton != null)
        {
            tsButton.isActive = true;
        }

    }

    public virtual void CurrentHeroChanged(Hero newHero)
    {
        // Forwards only while started and when the hero differs from the held one; the hero is
        // always held for the next StartUp.
        if (_started && waitingHero != newHero)
        {
            SetCurrentHero(newHero);
        }
        waitingHero = newHero;
    }

    /// <summary>
    /// Does nothing when no hero in the core context has that ref id.
    /// </summary>
    public void SetCurrentHeroID(string refID)
    {
        foreach (var tHero in this._context.app.coreCtx.heroes)
        {
            if (tHero.refId == refID)
            {
                this.CurrentHeroChanged(tHero);
                break;
            }
        }
    }

    public bool started { get { return _started; } }
    
    public virtual SpriteRoot specialSprite() { return null; }

    public static float GetAspect()
    {
        return Screen.width * 1.0f / Screen.height;
    }

    public static float GetEZHeight()
    {
        return EZ_CAMERA_SIZE * 2.0f;
    }
    
    public static float GetEZWidth()
    {
        return GetEZHeight() * GetAspect();
    }

    public static float GetUIWidth()
    {
        // The two columns plus the middle share of the free width; at 16:9 that is 1696 + 579.6 ×
        // 0.2 ≈ 1811.9.
        return uiColumnWidth * 2 + (GetEZWidth() - uiColumnWidth * 2) * middleProportion;
    }

    public static float GetFreeWidth()
    {
        // Can be negative on aspects narrow enough that the EZ width is below 1696, about 1.325
        // and less.
        return GetEZWidth() - uiColumnWidth * 2;
    }
    
    public static Vector3 GetLeftCenter()
    {
        return new Vector3(GetFreeWidth() * sideProportion + uiColumnWidth / 2, GetEZHeight() / 2, 0);       
    }

    public static Vector3 GetLeftBorder()
    {
        return new Vector3(GetFreeWidth() * sideProportion, GetEZHeight() / 2, 0);
    }

    public static Vector3 GetRightCenter()
    {
        // The left margin plus the gap, then one and a half columns; at 16:9 that is 579.6 × 0.6 +
        // 1272 ≈ 1619.7.
        return new Vector3(GetFreeWidth() * (sideProportion + middleProportion) 
                           + uiColumnWidth * (1.5f), GetEZHeight() / 2, 0);
    }

    public static Vector3 GetRightBorder()
    {
        return new Vector3(GetFreeWidth() * (sideProportion + middleProportion)
                           + uiColumnWidth * 2, GetEZHeight() / 2, 0);
    }

    public static IList<string> screensNames
    {
        get
        {
            // Copies into a read-only list, so callers cannot change the set and do not see names
            // added later.
            List<string> list = new List<string>();
            foreach (var name in _screensNames)
            {
                list.Add(name);
            }
            return list.AsReadOnly();
        }
    }

    public virtual IList<string> LinkButtons()
    {
        return screensNames;
    }

    public abstract void OnBackButtonPressed();
    protected abstract void SetCurrentHero(Hero hero);

    protected abstract string PrefabName();
    protected abstract string GetLocalizationName();
}
