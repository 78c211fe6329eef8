/*
 * Circular obstacle with a 2D position and a radius, whose squared value is cached on every radius
 * set. Each instance takes a sequential id from a static counter.
 */
using UnityEngine;

public class ObstaclePS {
	
	private static int instancesCounter = 0;
	
	public readonly int id;
	
	private float _radius = 0f;
	private float _radiusSqr = 0f;
	
	private Vector2 _position = Vector2.zero;
	
	public Vector2 position {
		get { return _position;	}
		set
		{
			_position = value;
		}
	}
	
	public float radius {
		get { return _radius; }
		set {
			_radius = value;
			_radiusSqr = value*value;
		}
	}
	
	public float radiusSqr {
		get {
			return _radiusSqr;
		}
	}
	
	
	public ObstaclePS(Vector2 position, float radius) {
		id = instancesCounter++;
		this.position = position;
		this.radius = radius;
	}
}
