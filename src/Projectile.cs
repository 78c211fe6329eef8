/*
 * Moves an object toward a target each frame while running, then removes it once any trailing
 * particles have died out. InitialVelocity sets the speed before launch, and Run only sets the
 * running flag. Update then calls UpdateRunning, which refreshes the target position from the
 * target Transform if one is set, computes the velocity and moves the object. On arrival OnReached
 * fires: the default handler hides the mesh and destroys the object through GameObjectCache,
 * unless particles still need to fade, in which case UpdateNotRunning stops emission and destroys
 * the object once they are gone. Subclasses override UpdateVelocity and UpdatePosition to change
 * the path.
 */
using UnityEngine;
using System;

public class Projectile : CachedMonoBehaviour 
{
	protected float _speed;
	protected Vector3 _currentVelocityDirection;
	protected Vector3 _currentVelocity;
	protected Transform _targetTransform;
	protected Vector3 _targetPosition;
	
	public bool shouldWaitForParticles = true;
	
	public Vector3 TargetPosition
	{
		get
		{
			return _targetPosition;
		}
		set
		{
			_targetPosition = value;
		}
	}

    protected bool _isRunning;
    
    protected Vector3 _initialVelocity = new Vector3(0f, 0f, 1f);

    public Vector3 InitialVelocity 
    { 
        set 
        {
            // Ignored while running, so speed and direction can't be changed mid-flight.
            if (_isRunning)
                return;

            _initialVelocity = value;
            _currentVelocityDirection = value.normalized;
            _speed = value.magnitude;
        }
    }
    
    public Transform Target
    {
        get
        {
            return _targetTransform;
        }
        set
        {
            _targetTransform = value;
            // Clearing _hasReached lets a new target be pursued after an earlier arrival.
            _hasReached = false;
        }
    }

    public bool IsRunning
    {
        get
        {
            return _isRunning;
        }
    }

    public virtual void Run()
    {
        if (_isRunning)
            return; // do nothing if we already running

        _isRunning = true;
    }


    // Components
	protected bool _hasReached;
	protected Transform _transform;
	protected ParticleSystem _ps;
	protected MeshRenderer _meshRenderer;
	
    public event Action<Projectile> OnReached;

	void Awake()
	{
		_transform = transform;
        _ps = particleSystem;
        _meshRenderer = renderer as MeshRenderer;

        if (_ps == null)
        {
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            if (particles.Length > 0)
                _ps = particles[0];
        }

        if (_meshRenderer == null)
        {
            MeshRenderer[] mesheRenderers = GetComponentsInChildren<MeshRenderer>();
            if (mesheRenderers.Length > 0)
                _meshRenderer = mesheRenderers[0];
        }

        // Assigning directly replaces any existing subscribers; OnActivate does the same again.
        OnReached   = DefaultReachedHandler;
    }

    void AutoKill()
    {
        GameObjectCache.Destroy(gameObject);
    }

    void DefaultReachedHandler(Projectile proj)
    {
        // When particles must still fade, the object is kept and UpdateNotRunning destroys it
        // later; the mesh is hidden either way.
        if (!shouldWaitForParticles || !AreParticlesAlive())
            AutoKill();

        if (_meshRenderer != null)
            _meshRenderer.enabled = false;
    }

	protected override void OnActivate()
    { 
        OnReached = DefaultReachedHandler;

        if (_ps != null)
            _ps.enableEmission = true;

        if (_meshRenderer != null)
			_meshRenderer.enabled = true;
    }

    void Update()
    {
        // do nothing if game or updates is not running
        if (Time.timeScale == 0 || !_isLogicEnabled)
            return;

        if (_isRunning)
            UpdateRunning();
        else UpdateNotRunning();
    }

    protected void UpdateTarget()
    {
        // Without a target Transform, the last assigned position is kept, so TargetPosition alone
        // can steer the projectile.
        _targetPosition = _targetTransform != null ? _targetTransform.position : _targetPosition;
    }

    protected virtual void UpdateVelocity()
    {
        var trajectory = _targetPosition - _transform.position;
        var remaining = trajectory.magnitude;
        var frameStep = _speed * Time.deltaTime;
        
        _currentVelocityDirection = trajectory / remaining;
        _currentVelocity = _currentVelocityDirection * frameStep;
        // Arrival is declared when the remaining distance is under one frame's step, and the move
        // is still applied that frame. At speed 10 and 0.02 seconds per frame, the step is 0.2.
        _hasReached = remaining < frameStep;
    }
    
    protected virtual void UpdatePosition()
    {
        _transform.rotation = Quaternion.LookRotation(_currentVelocity.normalized); // eual for 2D
        _transform.position += _currentVelocity;
    }
    
    protected virtual void UpdateRunning()
    {
        UpdateTarget(); // refraging if it moves
        UpdateVelocity();
        UpdatePosition();
        
        if (_hasReached)
        {
            _isRunning = false;
            // _isRunning is cleared before OnReached, so later Updates go to UpdateNotRunning.
            OnReached(this);
            return;
        }
    }


	protected virtual bool AreParticlesAlive()
	{
		// Alive means the system or its children are alive and it currently holds particles;
		// having no particle system counts as not alive.
		bool areAlive = _ps == null ? false : 
			_ps.IsAlive(true) && _ps.particleCount > 0;
		
		return areAlive;
	}
	
    protected virtual void UpdateNotRunning()
    {
        if (_ps != null && shouldWaitForParticles)
        {
            // Emission stops so the remaining particles can fade, and this check repeats each
            // frame until AutoKill runs.
            _ps.enableEmission = false;
            if (AreParticlesAlive())
                return; // do not reach Kill if have particles and should wait for them
        }

        AutoKill();
    }

	protected override void OnDeactivate()
	{
		if (null != _ps)
			_ps.Clear(true);
		
		base.OnDeactivate();
	}
}
