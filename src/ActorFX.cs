/*
 * Wraps one spawned BaseFX as an action that has no resolver. Each Start overload spawns the
 * prefab, either under a parent object or at a position with optional rotation and scale. The
 * action finishes when a non-looped effect reports its end; a looped effect runs until the action
 * is released. Release unsubscribes and terminates any effect that has not finished on its own.
 */
using UnityEngine;

class ActorFX : ActorAction
{
	private BaseFX _baseFX;
	private GameObject _prefab;
	private Vector3 _position;
	/// <summary>
	/// Set when the effect ended by itself, so Release does not terminate it again.
	/// </summary>
	private bool _handleBaseFXFinish;

	public ActorFX(GameObject prefab) : base(null)
	{
		_prefab = prefab;
	}

	public ActorFX(GameObject prefab, Vector3 position) : base(null)
	{
		_prefab = prefab;
		_position = position;
	}

	private void Handle_BaseFXFinish()
	{
		_handleBaseFXFinish = true;
		this.Finish();
	}
	
	public override void Start()
	{
		// Uses the position given to the constructor, which is the zero vector for the constructor
		// that takes only a prefab.
		this.Start(_position);
	}

	public void Start(GameObject go)
	{
		base.Start();
		
		var fxGo = UnityUtils.InstantiatePrefabAsChildCached(go, _prefab, _prefab.name);
		
		_baseFX = fxGo.GetComponent<BaseFX>();
		
		if(!_baseFX.looped)
		{
			_baseFX.OnFinish += Handle_BaseFXFinish;
		}
	}

	public void Start(Vector3 position)
	{
		base.Start();
		
		var baseFXGO = GameObjectCache.Instantiate(_prefab, position, Quaternion.identity);
		_baseFX = baseFXGO.GetComponent<BaseFX>();
		
		if(!_baseFX.looped)
		{
			_baseFX.OnFinish += Handle_BaseFXFinish;
		}
	}

	public void Start(Vector3 position, float scale)
	{
		this.Start(position, Quaternion.identity, scale);
	}

	public void Start(Vector3 position, Quaternion rotation, float scale)
	{
		base.Start();
		
		var baseFXGO = GameObjectCache.Instantiate(_prefab, position, rotation);
		_baseFX = baseFXGO.GetComponent<BaseFX>();
		// An infinite scale is replaced with 10.
		_baseFX.SetScale(float.IsPositiveInfinity(scale) ? 10.0f : scale);
		
		if(!_baseFX.looped)
		{
			_baseFX.OnFinish += Handle_BaseFXFinish;
		}
	}

	public void Start(Vector3 position, Vector2 direction, float scale)
	{
		// The direction lies in the horizontal plane, so the facing does not depend on the spawn height.
		var rotation = Quaternion.LookRotation(new Vector3(direction.x, 0.0f, direction.y));
		this.Start(position, rotation, scale);
	}
	
	protected override void Release()
	{
		if(null != _baseFX)
		{
			_baseFX.OnFinish -= Handle_BaseFXFinish;
			
			if(!_handleBaseFXFinish)
			{
				_baseFX.Terminate();
			}
			
			_baseFX = null;
		}
		
		base.Release();
	}
}
