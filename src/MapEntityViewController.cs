using System;
using UnityEngine;

/// <summary>
/// Class, that controls an entity in a map. Controls next animations in an entity.
/// Extend it if you need some special functions.
/// Maybe not the best design, but its hard to broaden it for other tasks.
/// </summary>
[AddComponentMenu("EpicHeroes/MapEntityViewController")]
public class MapEntityViewController : MonoBehaviour
{
	/// <summary>
	/// One entry per state. AnimationName is looked up on the entity's Animation, so a name with no
	/// clip still runs the particles and icon.
	/// </summary>
	[System.Serializable]
	public class VisualState
	{
		// just a name for state
		public string Name;
		
		// which animation to play in this state, should exist inside the map entity
		public string AnimationName;
		
		// if true, the state will loop its unimation
		public bool IsLooped;
		
		// particles, to be turned on when the state is active
		public ParticleSystem[] Particles;
		
		/// <summary>
		/// Appended to App.uiPath and loaded when the state starts; if that load returns null, no
		/// icon is shown for the state.
		/// </summary>
		public string iconObjectPrefabName;
	}
	// All the visual states in the entity
	public VisualState[] States = new VisualState[0];
	
	// will be called every time an animation ends
	public Action<string> OnAnimFinished;
	
	// animation component, assigned automatically in Awake
	private Animation _animation;	// main animation node of the prop
	private Transform _transform;	// my transform pointer
	
	// holds reference to a gameObject which is currently shown in icon node
	private GameObject _iconObject;
	
	// state, that is being played right now
	private int _currentStateIndex = -1;
	
	// is another state is waiting to begin after the end of the current
	private int _nextStateIndex = -1;
	
	/// <summary>
	/// Caches the transform and Animation, then hooks a reporter that reports the end of every
	/// state's animation back into Handle_AnimationFinished.
	/// </summary>
	protected virtual void Awake()
	{
		
		_transform = this.transform;
		_animation = this.animation;
		
		// Trying to find animation in childrens if root doesnt have one
		if(_animation == null)
		{
			Animation[] childAnimations = this.GetComponentsInChildren<Animation>();
			// Only the first Animation found is used; any others never report endings.
			_animation = (childAnimations.Length > 0) ? childAnimations[0] : null;
		}
		
		// subscribing for event, when animations ends
		OnAnimFinished += Handle_AnimationFinished;
		
		if(_animation != null)
		{
			AnimFinishedReporter reporter = _animation.gameObject.AddComponent<AnimFinishedReporter>();
			// Built from States at Awake time, in the same order, so states added later are not
			// reported.
			string[] reportedAnimNames = new string[this.States.Length];
			for(int i = 0; i < this.States.Length; i++)
				reportedAnimNames[i] = this.States[i].AnimationName;
			reporter.animationsToReport = reportedAnimNames;
			reporter.OnAnimationFinished += this.OnAnimFinished;
			reporter.Init();
		}		
	}
	
	private void DisableVisuals()
	{
		// turn off all the particle systems
		ParticleSystem[] systems = this.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem system in systems)
		{
			system.gameObject.SetActiveRecursively(false);
		}
	}
	// disables all the visuals when the token is shown
	private void OnShowToken()
	{	
		DisableVisuals();
	}
	
	private void OnHideToken()
	{
	}
	
	// Appear token by default
	public virtual void Appear()
	{
		SwitchState("appear");
	}
	
	// Disappear token by default
	public virtual void Disappear()
	{
		SwitchState("disappear");
	}
	
	// callback, that handles delayed switches of states 
	public void Handle_AnimationFinished(string animationName)
	{
		if(_currentStateIndex == -1)
		{
			return;
		}
		
		VisualState state = States[_currentStateIndex];
		
		// Only the current state's own animation ending, with a state queued, moves to the next
		// state. Any other finished animation halts the current state.
		if(state.AnimationName == animationName && _nextStateIndex != -1)
		{
			// Halting first clears the index, so SwitchState takes the immediate start path instead of
			// queuing the state again.
			HaltCurrentState();
			SwitchState(_nextStateIndex);
			_nextStateIndex = -1;
		} else
			HaltCurrentState();
			
	}
	
	// State holder accessor
	public void SwitchState(string newStateName)
	{
		int index = StateNameIndex(newStateName);
		
		SwitchState(index);
	}
	
	/// <summary>
	/// An out-of-range index halts the current state. A looped current state is replaced at once. A
	/// non-looped one queues the new state until its animation ends. With nothing running, the new
	/// state starts at once.
	/// </summary>
	public void SwitchState(int newStateIndex)
	{
		if(newStateIndex < 0 || newStateIndex >= States.Length)
		{
			HaltCurrentState();
			return;
		}
		
		VisualState newState = States[newStateIndex];
		
		if(_currentStateIndex != -1)
		{
			// if current state is looped - halt it and set up a new state
			VisualState cState = States[_currentStateIndex];
			if(cState.IsLooped == true)
			{
				HaltCurrentState();
				StartState(newStateIndex);
			} else
			{
				// Overwrites any earlier queued state, so only the latest request survives.
				_nextStateIndex = newStateIndex;
			}
			return;
		}
	
		StartState(newStateIndex);
		return;
	}
	
	// starts state at given index
	public void StartState(int stateIndex)
	{
		if(stateIndex < 0 || stateIndex >= States.Length)
		{
			// -1 clears the current index without stopping visuals; other out-of-range values
			// change nothing.
			if(stateIndex == -1)
				_currentStateIndex = -1;
			return;
		}
		
		_currentStateIndex = stateIndex;
		VisualState state = States[stateIndex];
		
		
		if(_animation != null && _animation.GetClip(state.AnimationName) != null)
		{
			_animation.Play(state.AnimationName);
		}
		
		// Particles must be a non-null array; an empty array starts nothing.
		foreach (ParticleSystem system in state.Particles)
		{
			system.gameObject.SetActiveRecursively(true);
			system.Play(true);
		}
		
		GameObject prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + state.iconObjectPrefabName);
		if(prefab != null)
		{
			_iconObject = GameObjectCache.Instantiate(prefab) as GameObject;
			if(_iconObject != null)
			{
				
				// Parented with zero local offset and rotation, so the icon sits at the entity's
				// origin.
				_iconObject.transform.parent = _transform;
				_iconObject.transform.localPosition = Vector3.zero;
				_iconObject.transform.localRotation = Quaternion.identity;
			}
		} else
		{
			_iconObject = null;
		}
		
		return;
	}
	
	// Stops current state if there is one
	public void HaltCurrentState()
	{
		if(_currentStateIndex < 0 || _currentStateIndex >= States.Length)
			return;
		
		VisualState state = States[_currentStateIndex];
		
		if(_animation != null && _animation.GetClip(state.AnimationName) != null)
		{
			_animation.Stop(state.AnimationName);
		}
		
		foreach (ParticleSystem system in state.Particles)
		{
			system.Stop(true);
			system.gameObject.SetActiveRecursively(false);
		}
		
		if(_iconObject != null)
		{
			// Detached before being handed to GameObjectCache.Destroy, so it no longer moves with
			// the entity.
			_iconObject.transform.parent = null;
			GameObjectCache.Destroy(_iconObject);
			_iconObject = null;
		}
		
		// A queued _nextStateIndex is kept after a halt.
		_currentStateIndex = -1;
	}
	
	// Returns state's index by its name
	public int StateNameIndex(string stateName)
	{	
		for (int i = 0; i < States.Length; i++) {
            // The first match wins when names repeat; the comparison is ordinal and
            // case-sensitive.
            if (States[i].Name == stateName)
				return i;
        }
		
		return -1;
	}
	
}
