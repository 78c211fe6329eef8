/*
 * Shows a hero's 3D model and its extra equipment models inside a UI rectangle, with optional
 * finger-drag spinning. Hero3DView.SetContent picks one camera and maps a UI sprite's bounds
 * either to that camera's viewport or to a render texture shown on the sprite. It then resolves
 * the model and items from a Hero or a HeroPackRef, spawns the model and then one extra model per
 * dummy, tags the hierarchy with a layer, and starts an animation sequence. FingerRotator listens
 * to app update and input events and spins an anchor with decaying momentum, using the pixel
 * rectangle that AdjustViewport computed for its touch test.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

/// <summary>
/// Spins a transform around the world up axis from horizontal touch drags, with momentum that
/// decays every frame. Attach has to run before any other call, because it sets the anchor and the
/// rotation that ResetRotation restores.
/// </summary>
public class FingerRotator
{
    private Rect inputArea;
    private Transform rotationAnchor;
    /// <summary>
    /// Angular speed set by drags, kept within -3..3 by Handle_FingerRotation and pulled toward
    /// zero by Handle_Update.
    /// </summary>
    private float inertionForce;
    /// <summary>
    /// Set by Dettach. It stops the input handlers from changing the force, but Handle_Update keeps
    /// applying whatever force remains.
    /// </summary>
    private bool disabled;
    private Quaternion originRotation;

    public FingerRotator()
    {
    }

    /// <summary>
    /// Rect is a struct, so the touch area is a copy and later changes to the caller's rectangle do
    /// not move it. The anchor's current rotation becomes the one ResetRotation restores.
    /// </summary>
    public void Attach(App app, Rect inputAreaEZed, Transform rotationAnchor, Camera spectator)
    {
        this.inputArea = inputAreaEZed;
        this.rotationAnchor = rotationAnchor;
        this.originRotation = rotationAnchor.rotation;

        app.unityApplication.OnUpdate += Handle_Update;
        app.inputAdapter.OnAppInput += Handle_AppInput;

        this.disabled = false;
    }

    public void Dettach(App app)
    {
        // The handlers are only unsubscribed while App.IsInitialized() is true. The disabled flag
        // is set either way, and it also covers the per-touch subscriptions from Handle_AppInput,
        // which this method does not remove.
        if (App.IsInitialized())
        {
            app.unityApplication.OnUpdate -= Handle_Update;
            app.inputAdapter.OnAppInput -= Handle_AppInput;
        } 
 
        this.disabled = true;
    }

    private void Handle_Update()
    {
        // Decay is 5 units per second, clamped at zero so the sign never flips. Example: force 3
        // with deltaTime 0.02 becomes 2.9, and from 3 it reaches 0 after 0.6 seconds.
        if (inertionForce > 0.0f)
            inertionForce = Mathf.Clamp(inertionForce - Time.deltaTime * 5.0f, 0.0f, float.PositiveInfinity);
        else
        if (inertionForce < 0.0f)
            inertionForce = Mathf.Clamp(inertionForce + Time.deltaTime * 5.0f, float.NegativeInfinity, 0.0f);

        // Rotation per frame is force × deltaTime × 3, so force 2 at deltaTime 0.02 turns the
        // anchor by 0.12.
        rotationAnchor.RotateAround(Vector3.up, inertionForce * Time.deltaTime * 3.0f);
    }

    private void Handle_AppInput(AppInput evt)
    {
        if (!disabled
            && evt as TouchMove != null)
        {
            var position = (evt as TouchMove).Position;

            // Only the reported position is tested. The handler is added to that TouchMove
            // object's own OnUpdate, so its later updates steer the rotation without a new area
            // test.
            if (inputArea.Contains(position))
            {
                (evt as TouchMove).OnUpdate += Handle_FingerRotation;
            }
        }
    }

    private void Handle_FingerRotation(AppInput evt)
    {
        if (!disabled)
        {
            var delta = (evt as TouchMove).Delta;
            // Each update replaces the force rather than adding to it. A delta.x of -10 gives 10,
            // which is clamped to 3; a delta.x of 2 gives -2.
            inertionForce = -delta.x;

            if (inertionForce > 0.0f)
                inertionForce = Mathf.Min(3.0f, inertionForce);
            else
                inertionForce = Mathf.Max(-3.0f, inertionForce);
        }
    }

    public void ResetRotation()
    {
        // Snaps back at once, and any remaining force keeps spinning from the restored rotation.
        rotationAnchor.rotation = originRotation;
    }
}

/// <summary>
/// Holds the preview cameras, lights and background. SetContent must run before Update, since
/// StartAnimations reads the profile and the spawned model.
/// </summary>
public class Hero3DView : MonoBehaviour
{
    public enum HeroAnimations
    {
        Idle,
        LevelUp,
        Demonstration
    }

    /// <summary>
    /// Settings for one SetContent call. hero takes precedence over heroPack, and cameraIndex
    /// selects an entry in cameras. layerMask holds a single layer index, not a bit mask, because
    /// SetContent shifts 1 by its value.
    /// </summary>
    public class Profile
    {
        public SimpleSprite screenRect;
        public Hero hero = null;
        public HeroPackRef heroPack = null;
        public int cameraIndex = 0;
        public HeroAnimations animations = HeroAnimations.Idle;
        public float cameraDepth = 75.0f;
        public bool? useBackground = true;
        public bool? useRenderTexture = false;
        public bool useFingerRotation = false;
        public LayerMask layerMask = 0;
    }

    public Material skyboxMaterial;
    public Camera[] cameras;
    public Light[] lights;
    public GameObject background;

    private ClassHeroRef heroRef;
    private List<Item> heroItems;
    private List<ExtraModelData> extraModels;
    /// <summary>
    /// Holds at most one model per dummy type; EquipExtraModel replaces an earlier model on the
    /// same dummy.
    /// </summary>
    Dictionary<DummyMgr.Type, GameObject> extraModelsInstantiated = new Dictionary<DummyMgr.Type, GameObject>();

    private GameObject heroGO;
    public GameObject spawnPoint;
    private DummyMgr equipDummiesMgr;
    /// <summary>
    /// Preview area in screen pixels (viewport fraction × Screen size), used as the rotator's touch
    /// area.
    /// </summary>
    private Rect viewArea;
    private FingerRotator rotator;
    private Profile pfl;

    private App _app;
    private Camera spectator;
    private float animationsTimer;
    



    public void SetContent(App app, Profile profile)
    {
        _app = app;
        pfl = profile;

        // Only the chosen camera stays active; every other camera in the array is deactivated.
        spectator = cameras[pfl.cameraIndex];
        foreach (var cam in cameras)
            cam.gameObject.active = (cam == spectator);

        spectator.depth = pfl.cameraDepth;

        // The order matters. AdjustViewport needs spectator and pfl, SpawnHeroView needs the
        // heroRef set by SetupHeroEquippment, and SpawnHeroItems needs heroGO to build its
        // DummyMgr.
        DestroyInstantiatedContent();
        AdjustViewport(pfl.screenRect);

        

        SetupHeroEquippment(app.coreCtx);            

            SpawnHeroView();

        SpawnHeroItems();

        // The rotator is created once per view, with the first call's viewArea; later calls only
        // reset its rotation.
        if (rotator == null && pfl.useFingerRotation)
        {
            rotator = new FingerRotator();
			rotator.Attach(_app, viewArea, UnityUtils.FindChild(gameObject, "CharacterSpawn", false).transform, spectator);
        }

        if (rotator != null)
            rotator.ResetRotation();

        var tags = GetComponent<LayerTagSticker>();
        tags.LayerTag = pfl.layerMask;
        tags.UpdateHierarchy();

        // Example: layer index 8 gives a culling mask of 1 << 8 = 256, so the camera and lights
        // see only that layer.
        spectator.cullingMask = 1 << pfl.layerMask.value;

        foreach (var light in lights)
        {
            light.cullingMask = 1 << pfl.layerMask.value;
        }

        // A false useBackground deactivates the background object and all its children.
        if (!pfl.useBackground.Value)
        {
            background.SetActiveRecursively(false);
        }

        StartAnimations();

    }

    public void HandleUnfreeze(CoreContext core)
    {
        UpdateHeroEquipment(core);
        StartAnimations();
    }

    /// <summary>
    /// Destroys the hero model immediately rather than at the end of the frame, then forgets the
    /// extra models and the dummy manager.
    /// </summary>
    void DestroyInstantiatedContent()
    {
        if (heroGO != null)
            DestroyImmediate(heroGO);

        extraModelsInstantiated.Clear();
        equipDummiesMgr = null;
    }

    private void SetupBackground()
    {
        if (skyboxMaterial != null)
        {
            RenderSettings.skybox = skyboxMaterial;
            spectator.clearFlags = CameraClearFlags.Skybox;
        }
        else
        {
            RenderSettings.skybox = null;
            spectator.clearFlags = CameraClearFlags.Nothing;
        }
    }

    /// <summary>
    /// Converts the sprite's bounds from center-origin UI units to a 0..1 viewport rectangle.
    /// Example: on a 960×640 EZ screen, a 200×100 sprite at the origin with TopLeft.x -100 and
    /// BottomRight.y -50 gives x = 380 and y = 270, which is (0.396, 0.422, 0.208, 0.156).
    /// </summary>
    private void AdjustViewport(SimpleSprite boundingSprite)
    {
        // calculate UI coords
        var wndViewRect = new Rect(
                                        boundingSprite.TopLeft.x,
                                        boundingSprite.BottomRight.y,
                                        boundingSprite.width,
                                        boundingSprite.height);

        wndViewRect.x += boundingSprite.transform.position.x + UIScreen.GetEZWidth() / 2;
        wndViewRect.y += boundingSprite.transform.position.y + UIScreen.GetEZHeight() / 2;


        // calculate UV coords

        var ezWidth = UIScreen.GetEZWidth();
        var ezHeight = UIScreen.GetEZHeight();
        
        var viewRect = new Rect(wndViewRect.x / ezWidth,
                                wndViewRect.y / ezHeight,
                                wndViewRect.width / ezWidth,
                                wndViewRect.height / ezHeight);

        if (pfl.useRenderTexture.Value)
        {
            // The texture is created only on the first call, sized in UI units from the sprite
            // with a 16-bit depth buffer. The sprite is then set to show the whole texture, and
            // the camera fills it.
            if (spectator.targetTexture == null)
            {
                spectator.targetTexture = new RenderTexture(
                    (int)boundingSprite.width, 
                    (int)boundingSprite.height, 
                    16, 
                    RenderTextureFormat.ARGB32, 
                    RenderTextureReadWrite.Linear);
                    
                boundingSprite.SetUVs(new Rect(0,0, 1,1));
                boundingSprite.renderer.material.mainTexture = spectator.targetTexture;
            }
            spectator.rect = new Rect(0,0, 1f, 1f);
        }
        else
        {
            spectator.rect = viewRect;
        }

        // Computed in both modes from the sprite's on-screen rectangle, so touch tests match where
        // the preview appears.
        this.viewArea = new Rect(
            viewRect.x              * Screen.width,
            viewRect.y              * Screen.height,
            viewRect.width          * Screen.width,
            viewRect.height         * Screen.height
            );


    }

    private void SetupHeroEquippment(CoreContext core)
    {
        // A concrete hero supplies its own equipped items; otherwise the pack's default items are
        // used.
        if (pfl.hero != null)
            CreateEquippedHeroUsingHeroInstance(pfl.hero);
        else
            CreateEquippedHeroUsingHeroBundleInfo(pfl.heroPack, core);
    }

    /// <summary>
    /// Rebuilds the item list and extra models on the existing hero model without respawning it,
    /// then runs UpdateHierarchy again over the new models.
    /// </summary>
    private void UpdateHeroEquipment(CoreContext core)
    {
        SetupHeroEquippment(core);
        SpawnHeroItems();

        var tags = GetComponent<LayerTagSticker>();
        tags.UpdateHierarchy();
    }

    private void CreateEquippedHeroUsingHeroBundleInfo(HeroPackRef heroBundle, CoreContext core)
    {
        heroRef = Reference.Get<ClassHeroRef>(heroBundle.heroRef);

        heroItems = ActorViewHelper.GetDefaultItemsForPack(heroBundle, null, core);

    }

    private void CreateEquippedHeroUsingHeroInstance(Hero hero)
    {
        heroRef = hero.GetHeroRef();
        heroItems = hero.EquipedItems(_app.coreCtx).Values.ToList();
    }

    private void PrecacheRequiredAssets()
    {
    }

    /// <summary>
    /// Old models are detached from the hero before being passed to GameObjectCache.Destroy, and
    /// null entries are skipped. A new DummyMgr is built on the current heroGO, so SpawnHeroView
    /// must have run first.
    /// </summary>
    private void SpawnHeroItems()
    {
        foreach (var model in extraModelsInstantiated.Values)
        {
            if (model != null)
            {
                model.transform.parent = null;
                GameObjectCache.Destroy(model);
            }
        }
        extraModelsInstantiated.Clear();

        equipDummiesMgr = new DummyMgr(heroGO.transform);

        foreach (var item in ActorViewHelper.GetExtraModels(heroItems))
        {
            EquipExtraModel(item);
        }
    }

    private void EquipExtraModel(ExtraModelData modelData)
    {
        if (extraModelsInstantiated.ContainsKey(modelData.dummyType) && 
                (extraModelsInstantiated[modelData.dummyType] != null))
        {
            var tmp = extraModelsInstantiated[modelData.dummyType];

            extraModelsInstantiated[modelData.dummyType].transform.parent = null;
            GameObjectCache.Destroy(tmp);
            extraModelsInstantiated[modelData.dummyType] = null;
        }

        // Created as a child of the dummy for its type and named "Item" plus the dummy type.
        extraModelsInstantiated[modelData.dummyType] = UnityUtils.InstantiatePrefabAsChildCached(
            equipDummiesMgr.Get(modelData.dummyType).gameObject,
            ActorViewHelper.GetModelPrefab(modelData.prefabName),
            "Item" + modelData.dummyType.ToString());

        if (modelData.vfxRef != null)
            VFX.Add(extraModelsInstantiated[modelData.dummyType].transform, modelData.vfxRef);
    }

    private void SpawnHeroView()
    {
        heroGO = UnityUtils.InstantiatePrefabAsChildCached(
                                                        spawnPoint, 
                                                        AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + heroRef.modelPrefabName), 
                                                        "Character");                                                        
    }

    void StartAnimations()
    {
        // Demonstration mixes in attack1 and queues critical_hit, idle_random1 and idle1. LevelUp
        // plays level_up and then idle1, and Idle plays only idle1.
        switch (pfl.animations)
        {
            case HeroAnimations.Demonstration:
                heroGO.animation.Play("attack1", AnimationPlayMode.Mix);
                heroGO.animation.Play("critical_hit", AnimationPlayMode.Queue);
                heroGO.animation.Play("idle_random1", AnimationPlayMode.Queue);
                heroGO.animation.Play("idle1", AnimationPlayMode.Queue);
                break;
            case HeroAnimations.Idle:
                heroGO.animation.Play("idle1", AnimationPlayMode.Mix);
                break;
            case HeroAnimations.LevelUp:
                heroGO.animation.Play("level_up", AnimationPlayMode.Mix);
                heroGO.animation.Play("idle1", AnimationPlayMode.Queue);
                break;
        }
    }

    public void Update()
    {
        animationsTimer += Time.deltaTime;

        // Replays the profile's sequence once the timer passes 20 seconds. The timer is reset to
        // 0, which drops any overshoot.
        if (animationsTimer > 20.0f)
        {
            StartAnimations();
            animationsTimer = 0.0f;
        }
    }

    public void OnDestroy()
    {
        if (rotator != null)
            rotator.Dettach(_app);

        // The global skybox is cleared only when this view has a skybox material.
        if (skyboxMaterial != null)
        {
            RenderSettings.skybox = null;
        }
        // Releases the render texture created by AdjustViewport.
        if (spectator != null && spectator.targetTexture != null)
        {
            spectator.targetTexture.Release();
            spectator.targetTexture = null;
        }

        DestroyInstantiatedContent();

        _app = null;
    }

    public GameObject GetHeroObject()
    {
        return heroGO;
    }
}
