/*
 * Turns player touches during a battle into orders for the hero party. A tap selects a
 * controllable hero or sends the selected one to attack. A drag creates a CombatTouchMove that
 * draws a line and, on release, orders an attack or a move. Start subscribes to app input, actor
 * deaths and app pause, and Terminate removes those subscriptions; CreateCombatUI builds the HUD
 * separately, and Release destroys it only once the process has started. Active drags sit in a
 * list that each drag leaves through OnTouchMoveFinished, and slow motion runs while that list is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class CombatInputResolver : GameProcess
{
    /// <summary>
    /// Minimum seconds between two accepted orders to the same actor; the selection marker's height
    /// above the actor reuses this value.
    /// </summary>
    const float COMMAND_THRESHOLD = 0.2f;

    /// <summary>
    /// Time.time of the last accepted order per actor, read and written by SendToAttack and
    /// SendToPoint.
    /// </summary>
    public Dictionary<Actor, float> CommandTimes = new Dictionary<Actor, float>();

    /// <summary>
    /// Only COMBAT keeps ProcessInput subscribed; switching to any other mode drops the selection
    /// and aborts every drag.
    /// </summary>
    public enum InputMode
    {
        BLOCKED,
        COMBAT,
        COIN_COLLECTION,
        MODAL_WND,
		INPUT_MODES_COUNT
    }

    private GameObject _combatUI;
    private GameObject _pauseButton;

    private DungeonContext _ctx;
    private ActorsResolver _actorsResolver;
    private InputAdapter _input;

    private InputMode _inputMode = InputMode.COMBAT;
    /// <summary>
    /// Drags that found a source actor; each removes itself through OnTouchMoveFinished when it
    /// finishes.
    /// </summary>
    private List<CombatTouchMove> _activeCombatTouchMoves = new List<CombatTouchMove>();
    private Actor _selectedActor;

	private GameObject _characterSelectionPrefab;
    private GameObject _characterSelectionObject;
    private GameObject _lineObjectPrefab;

    public HeroReviveButtons reviveButtons;

    private static string _uiPrefabName = "Hud/CombatUI";

    /// <summary>
    /// Actors that are currently the source of a drag, so a second finger can't start another drag
    /// from the same actor.
    /// </summary>
    public List<Actor> touchedActors = new List<Actor>();
    public static float touchRadius = 1.8f;

    public CombatInputResolver(DungeonContext ctx)
    {
        _ctx = ctx;
        _actorsResolver = _ctx.processes.Get<ActorsResolver>();
    }

    public void PrecacheCombatUI()
    {
        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.uiPath + _uiPrefabName), 1);
    }

    /// <summary>
    /// Valid only after CreateCombatUI has found the pause button.
    /// </summary>
    public bool pauseButtonActive
    {
        get { return _pauseButton.active; }
        set { _pauseButton.SetActiveRecursively(value); }
    }

    /// <summary>
    /// Marks the app as in combat and mounts the HUD under the UI camera at its origin. Anchors
    /// left in the prefab are removed, and every EZScreenPlacement is pointed at the UI camera so
    /// it lays itself out against that camera.
    /// </summary>
    public void CreateCombatUI()
    {
        _ctx.app.atMap = false;
        _ctx.app.inCombat = true;
        _combatUI = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.uiPath + _uiPrefabName));
        _combatUI.transform.parent = _ctx.app.uiCamera.transform;
        _combatUI.transform.localPosition = Vector3.zero;
        _pauseButton = UnityUtils.FindChild(_combatUI, "PauseButton");

        _pauseButton.GetComponent<ButtonProcessor>().OnButtonPressed += ShowPauseMenu;

        // OptionsScreen Anchor was added for editing, we don't need it anymore
        var orphanedOptionsScreenAnchor = UnityUtils.FindChild(_combatUI, "OptionsAnchor");
        if(orphanedOptionsScreenAnchor != null)
            UnityEngine.Object.DestroyImmediate(orphanedOptionsScreenAnchor);

        var orphanedUICameraCheatAnchor = UnityUtils.FindChild(_combatUI, "UICameraCheatAnchor");
        if(orphanedUICameraCheatAnchor != null)
            UnityEngine.Object.DestroyImmediate(orphanedUICameraCheatAnchor);

        var screenPlacements = _combatUI.GetComponentsInChildren<EZScreenPlacement>();
        foreach(var sp in screenPlacements)
        {
            sp.RenderCamera = _ctx.app.uiCamera;
        }

        reviveButtons = _combatUI.GetComponentInChildren<HeroReviveButtons>();
        reviveButtons.Initialize(_ctx.app);
    }

    /// <summary>
    /// Ignored while any dialog is queued, so the pause menu never opens on top of another dialog;
    /// drags are aborted before it opens.
    /// </summary>
    private void ShowPauseMenu()
    {
        if(_ctx.app.dialogsQueue.IsEmpty())
        {
            AbortAllTouchMoves();
            PauseMenuDialog.ShowDialog(_ctx);
        }
    }

    private void DestroyCombatUI()
    {
        if (null != _combatUI)
        {
            GameObjectCache.Destroy(_combatUI);
            UnityEngine.Object.Destroy(_combatUI);
            _combatUI = null;
        }
    }

    /// <summary>
    /// The HUD is only torn down when the process reached Started.
    /// </summary>
    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            DestroyCombatUI();
        }
        base.Release();
    }

    public InputMode inputMode
    {
        get { return _inputMode; }
        set
        {
            // Setting the current mode again returns here, which keeps ProcessInput from being
            // subscribed twice.
            if (_inputMode == value)
                return;
            _inputMode = value;

            if (InputMode.COMBAT == value)
            {
                _input.OnAppInput += ProcessInput;
            }
            else
            {
                _input.OnAppInput -= ProcessInput;
                selectedActor = null;
                // Each Abort finishes the drag, which removes it from the list through
                // OnTouchMoveFinished, so the loop keeps taking index 0 until the list is empty.
                while(_activeCombatTouchMoves.Count > 0)
                {
                    _activeCombatTouchMoves[0].Abort();
                }
                _activeCombatTouchMoves.Clear();
            }
        }
    }

    public GameObject lineObjectPrefab
    {
        get { return _lineObjectPrefab; }
    }

    public Actor selectedActor
    {
        get { return _selectedActor; }

        set
        {
            // The previous actor's marker, ability icons and self-selection are cleared first; its
            // self-selection is only reset while it is alive.
            if (null != _selectedActor)
            {
                if(null != _characterSelectionObject)
                {
                    _characterSelectionObject.transform.parent = null;
                    GameObjectCache.Destroy(_characterSelectionPrefab, _characterSelectionObject);
                }
                if (_selectedActor.isAlive)
                {
                    _selectedActor.GetView().SetSelfSelection(ActorAlignment.NONE);
                }
                _actorsResolver.abilityResolver.IconsVisible(_selectedActor, false);
           }

            // Only a living actor becomes selected; null or a dead actor leaves nothing selected.
            // Setting the same actor again rebuilds its marker and replays the select sound.
            if (null != value && value.isAlive)
            {
                _selectedActor = value;
                _actorsResolver.abilityResolver.IconsVisible(_selectedActor, true);
                _selectedActor.GetView().SetSelfSelection(ActorAlignment.FRIEND);

                SoundManager.PlaySound("Select");
                _characterSelectionObject = GameObjectCache.Instantiate(_characterSelectionPrefab);
                _characterSelectionObject.transform.parent = value.GetView().transform;
                // The marker sits COMMAND_THRESHOLD, 0.2 units, above the actor view's origin and
                // is scaled by the actor's selectionSize when it carries a CombatSelectionItem.
                _characterSelectionObject.transform.localPosition = new Vector3(0, COMMAND_THRESHOLD, 0);
                CombatSelectionItem selectionScript = _characterSelectionObject.GetComponent<CombatSelectionItem>();
                if(null != selectionScript)
                {
                    selectionScript.SetScale(value.GetState().reference.selectionSize);
                }
            }
            else
            {
                _selectedActor = null;
            }
        }
    }

    /// <summary>
    /// The prefabs for the drag line and the selection marker are loaded here, so drags and
    /// selection need Start to have run.
    /// </summary>
    public override void Start()
    {
        _input = _ctx.app.inputAdapter;
        _input.OnAppInput += ProcessInput;

        _actorsResolver.events.OnActorKilled += Handle_ActorKilled;
        _ctx.app.unityApplication.OnAppPause += Handle_Interrupt;

        _lineObjectPrefab = DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.selectionCombatLineEffectName);
        _characterSelectionPrefab = DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.selectionCombatEffectName);

        base.Start();
    }

    public override void Terminate()
    {
        _ctx.app.unityApplication.OnAppPause -= Handle_Interrupt;
        _actorsResolver.events.OnActorKilled -= Handle_ActorKilled;

        _input.OnAppInput -= ProcessInput;
        _input = null;

        _pauseButton = null;

        base.Terminate();
    }

    /// <summary>
    /// Pointers over the UI are left to the UI. While time is stopped, every drag is aborted and no
    /// new input is taken. The same event is checked both as a tap and as a move.
    /// </summary>
    private void ProcessInput(AppInput evt)
    {
        if(_ctx.app.uiManager.DidAnyPointerHitUI())
            return;

        if(Time.timeScale == 0)
        {
            AbortAllTouchMoves();
            return;
        }

        var tap = evt as TouchTap;
        if(null != tap)
        {
            OnTap(tap.Position);
        }
        var move = evt as TouchMove;
        if(null != move)
        {
            var cm = new CombatTouchMove(this, _actorsResolver, move);
            // A drag that found no source actor isn't tracked. The first tracked drag starts slow
            // motion, and OnTouchMoveFinished stops it when the last one ends.
            if (null != cm.sourceActor)
            {
                if (_activeCombatTouchMoves.Count == 0)
                {
                    _ctx.app.conf.slowMotion.StartTypicalDynamicSloMo(0);  // Start
                }
                _activeCombatTouchMoves.Add(cm);
                cm.OnFinish += OnTouchMoveFinished;
            }
        }
    }

    /// <summary>
    /// Candidates arrive ordered by closeness to the tap ray. With a hero selected, tapping one of
    /// its targets orders an attack unless that hero is a healer, and tapping another controllable
    /// actor moves the selection. Tapping empty space deselects; tapping an actor that fits neither
    /// case keeps the current selection.
    /// </summary>
    private void OnTap(Vector2 screenPosition)
    {
        Actor[] actors = CollectActorsOnCameraRay(_ctx, screenPosition);

        Actor actor = IdentifyProperActorForTap(actors);
        if (actor != null)
        {
            if (selectedActor != null)
            {
                if (_actorsResolver.IsTarget(selectedActor, actor) && !selectedActor.GetState().healer)
                {
                    SendToAttack(selectedActor, actor);
                }
                else if (_actorsResolver.controllables.Contains(actor))
                {
                    selectedActor = actor;
                    SoundManager.PlaySound(actor.GetState().reference.tapSoundId);
                }
            }
            else if (_actorsResolver.controllables.Contains(actor))
            {
                selectedActor = actor;
                SoundManager.PlaySound(actor.GetState().reference.tapSoundId);
            }
        }
        else
        {
            selectedActor = null;
        }
    }

    /// <summary>
    /// The order is accepted only when the actor is controllable and more than COMMAND_THRESHOLD
    /// seconds have passed since its last order. Example: last order at 5.00 s and a new one at
    /// 5.15 s gives 0.15, not above 0.2, so it is ignored. An actor with no entry reads 0, so its
    /// first order passes once Time.time exceeds 0.2. An accepted order also selects the instigator
    /// and marks it under control.
    /// </summary>
    public void SendToAttack(Actor instigator, Actor target)
    {
        float time = 0;
        CommandTimes.TryGetValue(instigator, out time);
        if (Time.time - time > COMMAND_THRESHOLD && instigator.GetState().isControllable)
        {
            CommandTimes[instigator] = Time.time;
            selectedActor = instigator;
            target.GetView().OnTarget(instigator);
            instigator.GetAutopilot().Attack(target);
            instigator.GetState().underControl = true;
            SoundManager.PlaySound(instigator.GetState().reference.orderSoundId);
        }
    }

    /// <summary>
    /// Uses the same throttle and selection as SendToAttack, but the autopilot moves the actor to a
    /// world point.
    /// </summary>
    public void SendToPoint(Actor instigator, Vector3 point)
    {
        float time = 0;
        CommandTimes.TryGetValue(instigator, out time);
        if (Time.time - time > COMMAND_THRESHOLD && instigator.GetState().isControllable)
        {
            CommandTimes[instigator] = Time.time;
            selectedActor = instigator;
            instigator.GetAutopilot().Move(point);
            instigator.GetState().underControl = true;
            SoundManager.PlaySound(instigator.GetState().reference.orderSoundId);
        }
    }

    /// <summary>
    /// Slow motion stops whenever the list ends up empty after the removal.
    /// </summary>
    public void OnTouchMoveFinished(CombatTouchMove combatTouchMove)
    {
        _activeCombatTouchMoves.Remove(combatTouchMove);
        if (_activeCombatTouchMoves.Count == 0)
        {
            _ctx.app.conf.slowMotion.StopTypicalDynamicSloMo(0);  // Stop
        }
    }

    /// <summary>
    /// Returns the x and z of the point where the screen ray meets the plane.
    /// </summary>
    public static Vector2 screen2ground(Plane plane, Camera camera, Vector3 mousePosition)
    {
        Vector3 point = Screen2Ground3D(plane, camera, mousePosition);
        return new Vector2(point.x, point.z);
    }


    /// <summary>
    /// Returns the point along the camera ray at the distance where the ray meets the plane.
    /// </summary>
    public static Vector3 Screen2Ground3D(Plane plane, Camera camera, Vector3 mousePosition)
    {
        float distance;
        Ray targetShotCastRay = camera.ScreenPointToRay(mousePosition);
        plane.Raycast(targetShotCastRay, out distance);
        return targetShotCastRay.GetPoint(distance);
    }

    /// <summary>
    /// Uses the horizontal plane through the origin and looks up the camera named DungeonCamera on
    /// each call.
    /// </summary>
    public static Vector2 screen2ground(Vector3 mousePosition)
    {
        var cam = GameObject.Find("DungeonCamera").GetComponent<Camera>();
        return screen2ground(new Plane(new Vector3(0, 1, 0), 0), cam, mousePosition);
    }

    public static Vector3 Screen2Ground3D(Vector3 mousePosition)
    {
        var cam = GameObject.Find("DungeonCamera").GetComponent<Camera>();
        return Screen2Ground3D(new Plane(new Vector3(0, 1, 0), 0), cam, mousePosition);
    }

    /// <summary>
    /// Physics.RaycastAll returns hits in no fixed order, so they are sorted by how far each hit's
    /// capsule centre lies from the ray's axis, nearest first. That axis runs from the ray origin
    /// to twice the first hit's distance, or 200 units when nothing was hit. Only layer 0 is
    /// tested. Hits without an ActorIdentifier leave null slots, which FindAll drops together with
    /// dead actors, so the result holds only living actors.
    /// </summary>
    public static Actor[] CollectActorsOnCameraRay(DungeonContext dungeonCtx, Vector3 rayOrigin)
    {
        Camera cam = dungeonCtx.processes.Get<DungeonCameraController>().mainCamera;
        var ray = cam.ScreenPointToRay(rayOrigin);
        var hits = Physics.RaycastAll(ray, cam.far - cam.near, 1);

        Vector3 selectionLineStart = ray.origin;
        Vector3 selectionLineEnd = ray.origin + ray.direction * (hits.Length > 0 ? hits[0].distance : 100) * 2;

        Array.Sort(hits, new RaycastHitSelectionSorter(selectionLineStart, selectionLineEnd));

        Actor[] actors = new Actor[hits.Length];
        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; ++i)
            {
                RaycastHit hit = hits[i];

                ActorIdentifier actorId = hit.collider.GetComponent<ActorIdentifier>();

                if (null == actorId || null == actorId.actor)
                    continue;
                
                actors[i] = actorId.actor;
            }
            actors = Array.FindAll(actors, x => x != null && x.isAlive);
        }

        return actors;
    }

    /// <summary>
    /// With nothing selected, returns the first candidate that isn't a monster and is controllable;
    /// with a selection, returns the first monster or controllable hero. Returns null when none
    /// fits, including on an empty array.
    /// </summary>
    public Actor IdentifyProperActorForTap(Actor[] actors)
    {
        // no selection
        if (selectedActor == null)
        {
            for (int i = 0; i < actors.Length; ++i)
            {
                if (actors[i].GetState().team == Team.MONSTERS)
                    continue;
                if (!_actorsResolver.controllables.Contains(actors[i]))
                    continue;
                return actors[i];
            }
        }
        else
        {
            for (int i = 0; i < actors.Length; ++i)
            {
                if (actors[i].GetState().team == Team.HEROES && _actorsResolver.controllables.Contains(actors[i]) ||
                    actors[i].GetState().team == Team.MONSTERS)
                    return actors[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Without a start actor, returns the first non-monster, whether controllable or not; with one,
    /// returns the first actor it can target. Returns null on an empty array or when none fits.
    /// </summary>
    public Actor IdentifyProperActorForMove(Actor[] actors, Actor touchStartActor)
    {
        if(actors.Length == 0)
        {
            return null;
        }

        if (touchStartActor == null)
        {
            for (int i = 0; i < actors.Length; ++i)
            {
                if (actors[i].GetState().team == Team.MONSTERS)
                    continue;
                return actors[i];
            }
        }
        else
        {
            for (int i = 0; i < actors.Length; ++i)
            {
                if (!_actorsResolver.IsTarget(touchStartActor, actors[i]))
                    continue;
                return actors[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Relies on Abort removing each drag from the list through OnTouchMoveFinished.
    /// </summary>
    public void AbortAllTouchMoves()
    {
        while (_activeCombatTouchMoves.Count > 0)
        {
            _activeCombatTouchMoves[0].Abort();
        }
    }

    /// <summary>
    /// Ability button events reach the ability resolver only in COMBAT mode.
    /// </summary>
    public void Handle_AbilityBtnReleased(AbilityButton ui)
    {
        if (InputMode.COMBAT == inputMode)
        {
            (_ctx.processes.Get<ActorsResolver>().abilityResolver).Handle_AbilityBtnReleased(ui);
        }
    }
    public void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position)
    {
        if (InputMode.COMBAT == inputMode)
        {
            (_ctx.processes.Get<ActorsResolver>().abilityResolver).Handle_AbilityBtnDrop(ui, position);
        }
    }


    public void Handle_AbilityBtnDragStarted(AbilityButton ui)
    {
        if (_inputMode == InputMode.COMBAT)
        {
            (_ctx.processes.Get<ActorsResolver>().abilityResolver).Handle_AbilityBtnDragStarted(ui);
        }
    }
        

    /// <summary>
    /// Aborting a drag removes it from the list, so the index steps back to revisit the slot the
    /// next drag moved into.
    /// </summary>
    public void Handle_ActorKilled(Actor actor)
    {
        if(actor == _selectedActor)
        {
            selectedActor = null;
        }

        if(_activeCombatTouchMoves.Count > 0)
        {
            for(int i = 0; i < _activeCombatTouchMoves.Count; i++)
            {
                CombatTouchMove cm = _activeCombatTouchMoves[i];
                if(cm.sourceActor == actor)
                {
                    cm.Abort();
                    i--;
                }
            }
        }

    }

    /// <summary>
    /// Runs for both pausing and resuming; drags are dropped and the selection is cleared either
    /// way.
    /// </summary>
    public void Handle_Interrupt(bool pause)
    {
        AbortAllTouchMoves();
        selectedActor = null;
    }

    /// <summary>
    /// Orders raycast hits by the distance of each hit transform's capsule centre from a line;
    /// every hit transform must carry a CapsuleCollider.
    /// </summary>
    private class RaycastHitSelectionSorter : System.Collections.Generic.IComparer<RaycastHit>
    {
        private Vector3 _rayStart;
        private Vector3 _rayEnd;

        public RaycastHitSelectionSorter(Vector3 rayStart, Vector3 rayEnd)
        {
            _rayStart = rayStart;
            _rayEnd = rayEnd;
        }

        public int Compare(RaycastHit x, RaycastHit y)
        {
            Vector3 x_pos = x.transform.position + x.transform.GetComponent<CapsuleCollider>().center;
            Vector3 y_pos = y.transform.position + y.transform.GetComponent<CapsuleCollider>().center;

            float x_dist = DungeonUtils.LinePointDist(_rayStart, _rayEnd, x_pos);
            float y_dist = DungeonUtils.LinePointDist(_rayStart, _rayEnd, y_pos);

            return (x_dist.CompareTo(y_dist));
        }
    }
}
