/*
 * A Unity viewer shows character prefabs in three modes: one character at spawn 1, every character
 * lined up across the numbered spawns, or one character running from marker RunFrom to RunTo and
 * looping. OnGUI draws the buttons and sliders and sends clicks to ChangeMode,
 * ChangeCentralCharacter, ChangeRunningCharacter, ChangeAnimation and ChangeCamera, while Update
 * moves the runner each frame. Spawned instances are found again by name, as a child called
 * "character" under a spawn called "Spawn" plus its number under Spawns. curAnimations and
 * curAnimation follow whichever character was spawned last, so the order of spawning decides which
 * clips the GUI lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelViewer : MonoBehaviour
{
    public GameObject[] Characters;
    public Camera[] Cameras;
    public ShadowController ShadowCamera;

    public GameObject Spawns;

    public GameObject RunFrom;
    public GameObject RunTo;

    /// <summary>
    /// runSpeed is world units per second along RunFrom to RunTo, and runScale is the playback
    /// speed that Update applies to the current clip. LoadAnimationConfiguration overwrites both.
    /// </summary>
    private float runSpeed = 2f;
    private float runScale = 1f;
    private GameObject runningChar;
    /// <summary>
    /// This is the prefab behind runningChar. CharacterConfiguration binds are read from it and
    /// written to it.
    /// </summary>
    private GameObject runningCharPrefab;

    /// <summary>
    /// SpawnCharacterAt sets this from the newest instance, so in StyleView it ends up as the
    /// Animation of the last entry in Characters.
    /// </summary>
    private Animation curAnimations;
    private AnimationState curAnimation;
    private ViewMode curMode;
    private bool slowMo = false;
    private bool paused = false;

    /// <summary>
    /// This is the Time.timeScale used when SLOW-MO is ticked and PAUSE is not.
    /// </summary>
    private float slowMoScale = 0.2f;

    private enum ViewMode
    {
        ModelView,
        StyleView,
        RunSynchronize
    }

    private void Start()
    {
        // The object named defaultCharacter is removed before the first real character is spawned.
        if (UnityUtils.FindChild(Spawns, "defaultCharacter") != null)
        {
            Destroy(UnityUtils.FindChild(Spawns, "defaultCharacter").gameObject);
        }

	    if (Characters.Length > 0)
	    {
	        ChangeCentralCharacter(Characters[0]);
	    }

        if (Cameras.Length > 0)
        {
            ChangeCamera(Cameras[0]);
        }

        // curMode already holds ModelView, the enum's first value, so this call returns at once.
        // The character and camera chosen above stay in place.
        ChangeMode(ViewMode.ModelView);

        var input = GetComponent<InputAdapter>();
        // An InputAdapter is required on the same GameObject.
        input.OnAppInput += Handle_AppInput;
    }

	public void OnGUI()
	{
		GUILayout.BeginArea(new Rect(10, 10, 150, 800));
		GUILayout.BeginVertical();

		if (curMode == ViewMode.ModelView || curMode == ViewMode.RunSynchronize)
		{
			GUILayout.Label("Characters:");
			foreach (GameObject character in Characters)
			{
                if (null != character)
                { 
	                // In ModelView a click replaces the character at spawn 1. In RunSynchronize it
	                // replaces the runner and reloads that prefab's stored speed and scale for the
	                // current clip.
	                if (GUILayout.Button(character.name))
	                {
	                    switch (curMode)
	                    {
	                        case ViewMode.StyleView:
	                            ChangeMode(ViewMode.ModelView);
	                            ChangeCentralCharacter(character);
	                            break;

	                        case ViewMode.ModelView:
	                            ChangeCentralCharacter(character);
	                            break;

	                        case ViewMode.RunSynchronize:
	                            ChangeRunningCharacter(character);
	                            if (curAnimation != null)
	                            {
	                                LoadAnimationConfiguration(runningCharPrefab, curAnimation.name);
	                            }
	                            break;

	                        default:
	                            break;
	                    }
	                }
                }
			}
		}

		if (curMode == ViewMode.ModelView || curMode == ViewMode.RunSynchronize)
		{
		    if (curAnimations != null)
		    {
		        GUILayout.Space(30);
		        GUILayout.Label("Animations  :");
		        foreach (AnimationState animState in curAnimations)
		        {
		            // The clip length is cut to three decimals, so 1.23456 s becomes 1234 and then
		            // 1.234.
		            if (GUILayout.Button(string.Format("{0} ({1})", animState.name, (int)(animState.length*1000)/1000.0f)))
		            {
                        ChangeAnimation(animState.name);

		                // If the prefab has no bind for the chosen clip, the sliders keep their
		                // values.
		                if (curMode == ViewMode.RunSynchronize && curAnimation != null)
		                {
                            LoadAnimationConfiguration(runningCharPrefab, curAnimation.name);
		                }
		            }
		        }
		    }
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(220, 10, 250, 100));
		GUILayout.BeginHorizontal();

		GUILayout.Label("Camera  :");
		foreach (Camera camera in Cameras)
		{
			if (GUILayout.Button(camera.name))
			{
				ChangeCamera(camera);
			}
		}

		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(520, 10, 350, 100));
		GUILayout.BeginHorizontal();

		GUILayout.Label("Mode  :");
		// One button is drawn per ViewMode name, so a new enum value also needs a branch in
		// ChangeMode.
		foreach (string mode in ViewMode.GetNames(typeof(ViewMode)))
		{
			if (GUILayout.Button(mode))
			{
				ChangeMode((ViewMode) ViewMode.Parse(typeof(ViewMode), mode));
			}
		}

		GUILayout.EndHorizontal();
		GUILayout.EndArea();

	    if (curMode == ViewMode.RunSynchronize && curAnimation != null)
	    {
	        GUILayout.BeginArea(new Rect(220, 60, 500, 200));
	        GUILayout.BeginVertical();

            GUILayout.Label(string.Format("Non-scaled speed for {0}  :   ", curAnimation.name) + runSpeed);
            // The slider ranges are 0.3 to 15 for speed and 0.3 to 3 for scale. Update reads both
            // every frame.
            runSpeed = GUILayout.HorizontalSlider(runSpeed, 0.3f, 15f);

            GUILayout.Space(10);

            GUILayout.Label(string.Format("Scale   :   ") + runScale);
            runScale = GUILayout.HorizontalSlider(runScale, 0.3f, 3f);

	        GUILayout.EndVertical();
	        GUILayout.EndArea();
	    }

	    if (curMode == ViewMode.ModelView && curAnimations != null && curAnimation != null)
	    {
	        GUILayout.BeginArea(new Rect(220, 60, 500, 200));
	        GUILayout.BeginVertical();


	        // The time shown is within the current loop. For example, time 5.5 with length 2 gives
	        // 5500 % 2000 = 1500, shown as 1.5. A normalizedTime of 2.75 gives 275 % 100 = 75%.
	        GUILayout.Label(string.Format("Current time: {0} ({1}%)", ((int)(curAnimation.time*1000) % (int)(curAnimation.length*1000))/1000f, ((int)(curAnimation.normalizedTime*100))%100));

	        slowMo = GUILayout.Toggle(slowMo, "SLOW-MO");
            paused = GUILayout.Toggle(paused, "PAUSE");

	        // PAUSE takes priority over SLOW-MO. Time.timeScale is global and is only written
	        // while this panel is drawn.
	        if (paused)
	        {
	            Time.timeScale = 0;
	        }
	        else if (slowMo)
	        {
                Time.timeScale = slowMoScale;
	        }
	        else
	        {
                Time.timeScale = 1;
	        }

	        GUILayout.EndVertical();
	        GUILayout.EndArea();
	    }
	}

    private void Handle_AppInput(AppInput evt)
    {
        // The handler subscribes to the move's own OnUpdate, so rotation follows that touch for as
        // long as it reports updates.
        if (evt is TouchMove)
        {
            (evt as TouchMove).OnUpdate += Handle_TouchMove;
        }
    }

    private void Handle_TouchMove(AppInput move)
    {
       
        var delta = (move as TouchMove).Delta.x;

        foreach (var character in AllSpawnedCharacters())
        {
            // All spawned characters turn about Y by the negated horizontal drag delta, in
            // degrees.
            character.transform.Rotate(new Vector3(0, -delta, 0));
        }
    }

	public void Update()
	{
	    if (curMode == ViewMode.RunSynchronize)
	    {
	        var dir = (RunTo.transform.position - RunFrom.transform.position).normalized;
	        runningChar.transform.position += runSpeed*Time.deltaTime*dir;

	        // A dot product at or above zero means the runner has reached or passed RunTo along
	        // dir. For example, with RunFrom at x 0 and RunTo at x 10, a runner at x 10.02 gives
	        // 0.02 and is sent back to RunFrom.
	        if (Vector3.Dot(runningChar.transform.position - RunTo.transform.position, dir) >= 0)
	        {
	            runningChar.transform.position = RunFrom.transform.position;
	        }

            if (curAnimation != null)
            {
                // The value is reapplied every frame so slider changes take effect at once.
                curAnimation.speed = runScale;
            }
	    }
	}

    void ChangeMode(ViewMode newMode)
    {
        // Picking the current mode does nothing, so nothing is respawned.
        if (newMode == curMode) return;
		curMode = newMode;

		if (newMode == ViewMode.StyleView)
		{
            DespawnRunningCharacter();
            DespawnAllStayingCharacters();

            // Characters[i] goes to the spawn numbered i+1.
            var spawnNum = 1;
			foreach (GameObject character in Characters)
			{
				SpawnCharacterAt(character, GetSpawn(spawnNum++));
			}

			ChangeCamera("Group");
		}
		else if (newMode == ViewMode.ModelView)
		{
            DespawnRunningCharacter();
            DespawnAllStayingCharacters();

			// This needs at least one entry in Characters.
			ChangeCentralCharacter(Characters[0]);
			ChangeCamera("Front");
		}
        else if (newMode == ViewMode.RunSynchronize)
        {
            DespawnAllStayingCharacters();

            ChangeRunningCharacter(Characters[0]);

            if (curAnimation != null)
            {
                // This loads stored values for the clip that ChangeRunningCharacter just started.
                LoadAnimationConfiguration(runningChar, curAnimation.name);
            }

            ChangeCamera("Group");
        }
    }

    void ChangeCamera(Camera newCamera)
    {
		// The current main camera's object is deactivated before the chosen one is activated.
		// ShadowCamera is then initialised for the new camera.
		Camera.mainCamera.gameObject.active = false;
		newCamera.gameObject.active = true;

        ShadowCamera.Init(newCamera);
    }

    void ChangeCamera(string cameraName)
    {
        // The loop has no break, so every camera with a matching name is switched to in turn and
        // the last one stays active.
        foreach (Camera camera in Cameras)
        {
            if (camera.name == cameraName)
            {
                ChangeCamera(camera);
            }
        }
    }

    void ChangeAnimation(string animationName)
    {
        if (curAnimations != null)
        {
            if (curAnimation != null)
            {
                // The previous clip's speed is reset so a runScale set in RunSynchronize does not
                // linger on it.
                curAnimation.speed = 1;
            }

            // The indexer gives null for an unknown name, and then nothing is played and
            // curAnimation stays null.
            curAnimation = curAnimations[animationName];
            if (curAnimation != null)
            {
                curAnimation.wrapMode = WrapMode.Loop;
                curAnimations.Play(curAnimation.name);
            }
        }
        else
        {
            // With no Animation, curAnimation is cleared, which hides the time and speed panels in
            // OnGUI.
            curAnimation = null;
        }
    }

    void LoadAnimationConfiguration(GameObject characterPrefab, string animationName)
    {
        var config = characterPrefab.GetComponent<CharacterConfiguration>();

        if (config != null)
        {
            // The first bind whose clipName matches is used. Without one, runSpeed and runScale
            // stay unchanged.
            var bind = config.RunningAnimationsBinds.Find(i => i.clipName == animationName);
            if (bind != null)
            {
                runSpeed = bind.logicSpeed;
                runScale = bind.animationSpeed;
            }
        }

    }

    void ChangeRunningCharacter(GameObject character)
    {
        if (runningChar != null)
        {
            DestroyImmediate(runningChar);
        }

        // SpawnCharacterAt also resets curAnimations and starts idle or idle1, which "walk" below
        // then replaces if it exists.
        runningChar = SpawnCharacterAt(character, RunFrom);
        runningCharPrefab = character;

        if (curAnimations != null)
        {
            ChangeAnimation("walk");
        }

        // The instance is placed at RunFrom's origin and turned to face RunTo, so Update's motion
        // carries it forward.
        var spawnTransform = GetCharacterAtSpawn(RunFrom).transform;
        spawnTransform.parent = RunFrom.transform;
        spawnTransform.localPosition = Vector3.zero;
        spawnTransform.LookAt(RunTo.transform);
    }

    void ChangeCentralCharacter(GameObject character)
    {
        // Only the character under Spawn1 is replaced.
        var centralCharacter = GetCharacterAtSpawn(1);

        if (centralCharacter != null)
        {
            DestroyImmediate(centralCharacter);
        }

        SpawnCharacterAt(character, GetSpawn(1));
    }

    void DespawnRunningCharacter()
    {
        if (runningChar != null)
        {
            // The field is not cleared, but Unity's overloaded == treats a destroyed object as
            // null on later checks.
            DestroyImmediate(runningChar);
        }
    }

    /// <summary>
    /// The current slider values are stored on the running prefab's CharacterConfiguration under
    /// curAnimation's name, adding the component and the bind when absent. curAnimation must be
    /// set.
    /// </summary>
    void SaveCurrentRunningAnimationBinding()
    {
        var config = runningCharPrefab.GetComponent<CharacterConfiguration>();
        if (config == null)
        {
            config = runningCharPrefab.AddComponent<CharacterConfiguration> ();
        }

        // If AddComponent also gave null, an error is logged and nothing is saved.
        if (config == null)
        {
            Debug.LogError("Use prefab link instead of mesh link");
            return;
        }

        var animationBind = config.RunningAnimationsBinds.Find(i => i.clipName == curAnimation.name);

        if (animationBind == null)
        {
            animationBind = new CharacterConfiguration.RunningAnimationBind()
            {
                clipName = curAnimation.name
            };
            config.RunningAnimationsBinds.Add(animationBind);
        }

        animationBind.animationSpeed = runScale;
        animationBind.logicSpeed = runSpeed;
    }

    GameObject GetCharacterAtSpawn(int spawnIndex)
    {
        // Spawn numbers map to names, so 1 looks up "Spawn1".
        return GetCharacterAtSpawn(UnityUtils.FindChild(Spawns, "Spawn"+spawnIndex));
    }

    GameObject GetCharacterAtSpawn(GameObject spawn)
    {
        return UnityUtils.FindChild(spawn, "character");
    }

    GameObject GetSpawn(int spawnIndex)
    {
        return UnityUtils.FindChild(Spawns, "Spawn"+spawnIndex);
    }

    GameObject SpawnCharacterAt(GameObject character, GameObject spawn)
    {
        // The name "character" is what GetCharacterAtSpawn later searches for.
        var obj = UnityUtils.InstantiatePrefabAsChild(spawn, character, "character");
        // Spawns must carry a LayerTagSticker, which is refreshed after each new instance.
        Spawns.GetComponent<LayerTagSticker>().UpdateHierarchy();

        curAnimations = obj.GetComponentInChildren<Animation>();
		// When both clips exist, idle1 ends up playing because it is applied second.
		if (curAnimations != null && curAnimations["idle"] != null)
		{
            ChangeAnimation("idle");
		}

        if (curAnimations != null && curAnimations["idle1"] != null)
        {
            ChangeAnimation("idle1");
        }

        return obj;
    }

    void DespawnAllStayingCharacters()
    {
        foreach (var character in AllSpawnedCharacters())
        {
            // DestroyImmediate removes the object at once, so a name lookup later in the same
            // frame cannot return the old instance.
            DestroyImmediate(character);
        }
    }

    IEnumerable<GameObject> AllSpawnedCharacters()
    {
        // Each spawn is looked up lazily, so callers that destroy while iterating still see fresh
        // lookups.
        foreach (var spawn in AllSpawns())
        {
            var character = GetCharacterAtSpawn(spawn);

            if (character != null)
            {
                yield return character;
            }
        }
    }

    IEnumerable<GameObject> AllSpawns()
    {
        // Spawn1 to Spawn100 are checked and the search stops at the first missing number, so any
        // spawn after a gap is never reached.
        for (int i = 0; i < 100; i++)
        {
            var spawn = GetSpawn(i+1);
            if (spawn != null)
            {
                yield return spawn;
            }
            else
            {
                yield break;
            }
        }

    }
}
