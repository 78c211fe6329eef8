/*
 * Drives a visual effect built from child animations and particle systems. Awake gathers them,
 * along with their particle start sizes and every material that has a _TintColor property, so
 * SetScale and SetAlpha can act on them later. Play starts everything; Update then waits until all
 * animations have reported their end through FxEventHandler and no particle system is still
 * running, and fires OnFinish. The default finish handler destroys the effect through
 * GameObjectCache unless it is looped. OnActivate restores that handler because OnDeactivate
 * clears it, and FxEventHandler places an event at the end of its clip to count finished
 * animations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("EpicHeroes/BaseFX")]
public class BaseFX : CachedMonoBehaviour
{
	public bool autoplayOnSpawn = true;
	public bool looped;
	public bool scalable = true;
	
	Material[] _tintMaterials;

	Animation[] _animations;
	ParticleSystem[] _particles;

	Transform _transform;

    Vector3 _originalScale;

    // fill this dictionary for each ParticleEmitter in BaseFX.Awake 
    // and use it in BaseFX.SetScale for changing particles size
    Dictionary<ParticleSystem, float> _originSizesParticles = new Dictionary<ParticleSystem, float>();

	int _animationsFinished;

	bool _paused;

	public event Action OnFinish;

	public Vector3 position 
	{
		get 
		{
			return _transform.position;
		}
		set
		{
			_transform.position = value;
		}
	}

	public Quaternion rotation 
	{
		get 
		{
			return _transform.rotation;
		}
		set
		{
			_transform.rotation = value;
		}
	}



	void Awake()
	{
		_transform   = transform;
        _originalScale = _transform.localScale;
        // Assigning the handler directly replaces any earlier subscribers, so listeners must
        // subscribe after this point.
        OnFinish     = DefaultOnFinishHandler;
        _animations  = GetComponentsInChildren<Animation>();
		if (_animations.Length > 0)
		{
			for (int i = 0; i < _animations.Length; i++)
				_animations[i].playAutomatically = autoplayOnSpawn;
		}

        _particles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particles in _particles)
        {
            // Original start sizes are stored so SetScale multiplies from them instead of
            // compounding on the current size.
            _originSizesParticles.Add(particles, particles.startSize);
        }
		
		var materials = new List<Material>();
		
		// Get materials
		foreach (var mesh in GetComponentsInChildren<MeshRenderer>())
		{
			materials.AddArray(mesh.materials);
		}
		
		var partRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
		foreach (var render in partRenderers)
		{
			materials.AddArray(render.materials);
		}
		
		// Distinct drops materials shared by several renderers, so each one is tinted only once.
		_tintMaterials = materials.FindAll(i => i.HasProperty("_TintColor")).Distinct().ToArray();
	}

	void Start()
	{
		foreach (FxEventHandler evt in GetComponentsInChildren<FxEventHandler>())
			evt.OnAnimFinished += FinishAnimationHandler;
	}

	public void SetAnimationSpeed(float speed)
	{
		if (_animations.Length == 0) return;
		
		for (int i = 0; i < _animations.Length; i ++)
		{
			// Each Animation's state is looked up by its own clip's name, so only that clip's
			// speed changes.
			_animations[i][_animations[i].clip.name].speed = speed;
		}
	}

	protected override void OnActivate()
	{
        OnFinish = DefaultOnFinishHandler;
		if (autoplayOnSpawn)
			Play();
		else
			Pause();
	}

	protected override void OnDeactivate()
	{
        OnFinish = null;
		base.OnDeactivate();
	}

	IEnumerator ParticleFinished(float duration)
	{
		yield return new WaitForSeconds(duration);
		yield return null;
	}

	public void Play()
	{
        _animationsFinished = 0;
        _paused = false;
		
		// With nothing to play, the effect finishes at once, which by default destroys it.
		if (_animations.Length == 0 && _particles.Length == 0)
		{
			Finish();
			return;
		}
		
		for (int i = 0; i < _animations.Length; i ++)
            _animations[i].Play();

		for (int i = 0; i < _particles.Length; i ++)
            _particles[i].Play();
	}

    public void Pause()
    {
        _paused = true;
        for (int i = 0; i < _animations.Length; i++)
            _animations[i].Stop();

        for (int i = 0; i < _particles.Length; i++)
            _particles[i].Pause();
    }

	public void Finish()
	{
        LangUtils.InvokeEvent(OnFinish);
	}

	protected void DefaultOnFinishHandler()
	{
        //#HACK: For tests
        if (_transform.gameObject.name.Contains("fx_area_heal"))
        {
            Debug.Log("BaseFx: DefaultOnFinishHandler");
        }

		if (!looped)
			Terminate();
	}

	public void Terminate()
	{
        //#HACK: For tests
        if (_transform.gameObject.name.Contains("fx_area_heal"))
        {
            Debug.Log("BaseFx: Terminate ");
        }

		_transform.parent = null; // so not unity engine will kill it either
        GameObjectCache.Destroy(gameObject);
	}
	
	public void SetAlpha(float value)
	{
		for (int i = 0; i < _tintMaterials.Length; i++)
		{
			var col = _tintMaterials[i].GetColor("_TintColor");
			col.a = value; 
			_tintMaterials[i].SetColor("_TintColor", col);
		}
	}
	
	public void SetScale(float value)
	{
		if (scalable)
        {
			// Scaling is relative to the scale captured in Awake, so repeated calls don't
			// compound.
			_transform.localScale = _originalScale.VectorScale(new Vector3(value, value, value));
            foreach (ParticleSystem particles in _particles)
                particles.startSize = _originSizesParticles[particles] * value;
		}
	}

	void OnDestroy()
	{
        OnFinish = null;
	}

    void Update()
    {
        if (_paused) return;

        bool allParticlesFinished = true;

        ParticleSystem particles;
        for (int i = 0; i < _particles.Length; i ++)
        {
            particles = _particles[i];

            // A particle system counts as running while a non-looping one is playing, or while a
            // looping one belongs to a looped effect. A looping system inside a non-looped effect
            // is not waited on, whereas one looping system in a looped effect keeps this from ever
            // finishing.
            if ((particles.isPlaying && !particles.loop) || (particles.loop && looped))
            {
                allParticlesFinished = false;
            }
        }

        // Once this holds, Finish is called again on every later unpaused frame until the object
        // is deactivated or destroyed.
        if (_animationsFinished >= _animations.Length && allParticlesFinished)
        {
            Finish();
        }
    }

	void FinishAnimationHandler()
	{
		_animationsFinished ++;
	}
}

public class FxEventHandler : MonoBehaviour
{
	Animation _animation;
	
	public event Action OnAnimFinished;
	
	void Awake()
	{
        _animation = animation;
		OnAnimFinished = DefaultAnimFinishedHandler;
	}
	
	void Start()
	{
        if (_animation != null)
		{
			var evt = new AnimationEvent();
			evt.functionName = "FXAnimCallback";
			evt.objectReferenceParameter = this;
			// Placing the event at the clip's length makes FXAnimCallback run when the clip
			// reaches its end.
			evt.time = _animation.clip.length;
			_animation.clip.AddEvent(evt);
		}
	}
	
	void FXAnimCallback(UnityEngine.Object obj)
	{
        // The clip is shared, so the object parameter is compared with this handler to ignore
        // events added by other handlers on the same clip.
        if (obj == this)
			OnAnimFinished.Invoke();
	}
	
	void DefaultAnimFinishedHandler() {}
}
