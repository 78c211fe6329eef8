using System;
using System.Xml.Serialization;
using UnityEngine;

// we can have tokens binded to scene ( see baked children nodes in editor )
// we can have tokens spawned on scene from prefabs ( like zombies / bombs )
// we may have binded gameobject to some other kind of object and want for token
// to react on it
public class Token : Entity
{
	private const float DefaultTokenRadius = 1f; 
	// tokens are may be baked as gameObjects with meshes and collider to scene, or/and may be
	// spawned as prefabs object, also may be binded to another game object, as spell or Combatant
	[NonSerialized, XmlIgnoreAttribute]public TokenType type;
	[NonSerialized, XmlIgnoreAttribute]public string scenePath;
	[NonSerialized, XmlIgnoreAttribute]public string prefabPath;
	
	// if we pre-cache token, that means token will be pre-instantiated and its instances will be
    // reused afterwards on destroy and create, this is greate optimisation if you use some large 
    // amount of tokens
	private bool _preCached = false;

	[HideInInspector, XmlIgnoreAttribute]
	public bool preCached
	{
		get
		{
			return _preCached;
		}
		set
		{
			// Pre-caching can only be switched while the token is out of the scene, so the spawn
			// and destroy paths always agree on whether the cache is used.
			if(!_inScene) _preCached = value;
		}
	}

	private GameObject _prefab;

	// see if we binded to scene, spawned prefab or creaded new object, or assigned gameobject
	private bool _inScene;

	// below we spy all things with tokens, is gameObject null?, token
	// visibility? etc, this section is done to mimic GameObject class
	private bool _visible = true;
	private bool _interactive = true;

	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			_visible = value;
			// Out of the scene only the flag is stored; BindToScene applies it later.
			if(_inScene)
			{
				if(_visible) Show(); else Hide();
			}
		}
	}

	public bool interactive
	{
		get
		{
			return _interactive;
		}
		set
		{
			_interactive = value;
			if(_inScene) SetInteractive(value);
		}
	}

	[XmlIgnoreAttribute] public Vector3 position
	{
		get
		{
			// Out of the scene these values live in the cached fields, so they can be set before
			// binding and are pushed onto the transform by BindToScene.
			if(_inScene)
				return _transform.position;
			else
				return _position;
		}
		set
		{
			if(_inScene)
				_transform.position = value;
			else
				_position = value;
		}

	}

	/// <summary>
	/// Uniform scale is assumed: only the x component is read back, and setting writes the same
	/// value to all three axes.
	/// </summary>
	[XmlIgnoreAttribute] public float scale
	{
		get
		{
			if(_inScene)
				return _transform.localScale.x;
			else
				return _scale3.x;
		}
		set
		{
			if(_inScene)
				_transform.localScale = new Vector3(value, value, value);
			else
				_scale3 = new Vector3(value, value, value);
		}
	}

	[XmlIgnoreAttribute] public Quaternion rotation
	{
		get
		{
			if(_inScene)
				return _transform.rotation;
			else
				return _rotation3;
		}
		set
		{
			if(_inScene)
				_transform.rotation = value;
			else
				_rotation3 = value;
		}
	}

	public Configuration GetCfg() { return cfg as Configuration; }

	public override void Configure(EntityConfiguration cfg)
	{
		base.Configure(cfg);
		var _config = cfg as Configuration;
		type = _config.type;
		prefabPath = _config.prefabPath;
		scenePath = _config.scenePath;
		_bindedGameObject = _config.bindedGameObject;
		// The setters below store into the cached fields while the token is not yet in the scene;
		// on an already bound token they move the live transform instead.
		position = _config.location.position;
		rotation = _config.location.rotation3;
		scale = _config.location.scale;
	}

	[Serializable, XmlTypeAttribute("Token.Configuration")]
	public new class Configuration : EntityConfiguration
	{
		[HideInInspector] public TokenType type;
		[HideInInspector] public string scenePath;
		[HideInInspector] public string prefabPath;
		[HideInInspector] public Location location;
		[NonSerialized, XmlIgnoreAttribute, HideInInspector]
		public GameObject bindedGameObject;
	}
	
	// here we bind token to scene, get token's gameObject and 
	// prefab, call this when token is binding from scene
	// or spawned from prefab
	public bool BindToScene()
	{
		// Binding twice is refused, so a live object is never replaced or leaked.
		if(_gameObject != null)
			return false;

		_gameObject = null;

		switch(type)
		{
			case TokenType.BakedToScene:
				_gameObject = GameObject.Find(scenePath);
				break;
			case TokenType.SpawnedFromPrefab:
				// Spawned tokens are parented under the shared "Tokens" root node, and the loaded
				// prefab is kept so later respawns and the cache reuse it.
				GameObject root = UnityUtils.GetOrCreateRootNode("Tokens");
				if(null == _prefab) _prefab = (GameObject)Resources.Load(prefabPath);
				
				if(preCached) 
					_gameObject = UnityUtils.InstantiatePrefabAsChildCached(root, _prefab, id);
				else _gameObject = UnityUtils.InstantiatePrefabAsChild(root, _prefab, id);
				
				break;
			case TokenType.BindedToGameObject:
				_gameObject = _bindedGameObject;
				break;
		}

		// A failed Find, a missing prefab or a null bound object leaves the token out of the scene
		// and reports false.
		if(_gameObject == null) return false;

		_transform = _gameObject.transform;
		_collider = _gameObject.GetComponent<Collider>();
		// A collider on a child is accepted when the root has none, so interactivity still toggles
		// something.
		if(_collider == null) _collider = _gameObject.GetComponentInChildren<Collider>();
		_inScene = true;

		// A bound object belongs to someone else, so its transform, visibility and collider are
		// left as they are.
		if(type == TokenType.BindedToGameObject) // we dont modify original object
			return true;

		// Stored position, rotation and scale are applied first, then visibility and
		// interactivity, so a token that was removed and bound again reappears as it was left.
		_transform.position = _position;
		_transform.rotation = _rotation3;
		_transform.localScale = _scale3;

		if(visible) this.Show(); else this.Hide();
		SetInteractive(interactive);

		return true;
	}
	
	// here we remove token from scene by destroying
	// its' gameObject and updating its' position
	public void RemoveFromScene()
	{
		if(_inScene)
		{
			// The flag is cleared first so the property setters below write to the cached fields
			// rather than the transform.
			_inScene = false;
			position = _transform.position; // we store position before destroying
			rotation = _transform.rotation;
			scale = _transform.localScale.x;
			// remove object from scene and drop reference
			
			if(preCached)
			{
				// Cached instances go back to the pool, keyed by prefab when one is known;
				// otherwise the object is destroyed outright.
				if(null == _prefab) 
					GameObjectCache.Destroy(_gameObject);
				else GameObjectCache.Destroy(_prefab, _gameObject);
			} 
			else UnityEngine.Object.Destroy(_gameObject);
			
			// References are dropped so nothing keeps using a destroyed or pooled object.
			_gameObject = null;
			_transform = null;
			_collider = null;
		}
	}

	private GameObject _gameObject; 
	
	public GameObject GetGameObject() { return _gameObject; }
	private Transform _transform;
	public Transform GetTransform() { return _transform; }
	private Collider _collider;
	public Collider GetCollider() { return _collider; }
	
	// position and rotation of token stored separatly, and this is default values
	// for position, scale and rotation
	private Vector3 _position;
	private Vector3 _scale3 = Vector3.one;
	private Quaternion _rotation3 = Quaternion.identity;
	
	// return true if token is in game
	public bool InScene() { return _inScene; }
	
	// get rotation on y axis in degrees
	public float GetRotation2D()
	{
		if (_inScene)
			return _transform.rotation.eulerAngles.y;
		else
			return _rotation3.eulerAngles.y;
	}
	// axis y token rotation
	public void SetRotation2D(float rotation2d)
	{
		 // Any pitch or roll is discarded; only the yaw survives.
		 if (_inScene)
			_transform.rotation = Quaternion.Euler(0, rotation2d, 0f);
		 else
			_rotation3 = Quaternion.Euler(0, rotation2d, 0f);
	}

	public Location GetLocation()
	{
		return new Location(position, scale, rotation);
	}

	private GameObject _bindedGameObject;

	// set gameObject with prefab for prefab only 
	public void SetPrefab(GameObject prefab)
	{
		if(!_inScene) _prefab = prefab;
	}

	// do obvious, internally used
	private void Show()
	{
		if(_inScene) 
		{
			// SetActiveRecursively toggles the whole hierarchy, and the message lets scripts on
			// the object react without needing a receiver.
			_gameObject.SetActiveRecursively(true);
			_gameObject.SendMessage("OnShowToken", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Hide()
	{
		if(_inScene) 
		{
			_gameObject.SetActiveRecursively(false);
			_gameObject.SendMessage("OnHideToken", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void SetInteractive(bool isInteractive)
	{
		_interactive = isInteractive;
		if (_inScene && _collider != null)
			_collider.enabled = isInteractive;
	}

	internal float GetRadius()
	{
		// Half of the bounds half-diagonal; a 2x2x2 box gives sqrt(3)/2, about 0.87. Without a
		// collider the radius falls back to 1.
		if (_collider != null)
			return _collider.bounds.extents.magnitude / 2;
		else
			return DefaultTokenRadius;
	}

	public enum TokenType 
	{  
		BakedToScene,
		SpawnedFromPrefab,
		BindedToGameObject
	}

	/// <summary>
	/// Only visibility and interactivity are copied; the setters take effect immediately if the
	/// token is already bound.
	/// </summary>
	public override void ApplyState(Entity other)
	{
		var token = other as Token;
		if (token != null)
		{
			visible     = token.visible; 
			interactive = token.interactive;
		}
	}
}
