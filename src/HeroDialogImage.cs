/*
 * Holds a fixed table of dialog image entries, each with an id, width, height and offset, and
 * looks them up by exact id. GetInfo returns the first matching entry or null when none matches.
 * GetSize turns a match into a width-by-height vector and returns Vector2.zero for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HeroDialogImage
{
	private static List<Info> _images = new List<Info>()
	{
		new Info("WarDialog", 1345,1206, 37.5f),
		new Info("RangerDialog", 800, 781, 51),
		new Info("PriestDialog", 802, 792, 20)
	};
	
	public static Info GetInfo(string id)
	{
		return _images.Find(a => a.Id == id);
	}
	
	public static Vector2 GetSize(string id)
	{
		var info = GetInfo(id);
		if (info != null)
			return new Vector2(info.Width, info.Height);
		return Vector2.zero;
	}
	
	public class Info
	{
		private string _id;
		private float _width;
		private float _height;
		private float _offset;
		
		public Info(string id, float width, float height, float offset)
		{
			_id = id;
			_width = width;
			_height = height;
			_offset = offset;
		}
		
		public string Id {
			get {
				return _id;
			}
		}
		
		public float Width {
			get {
				return _width;
			}
		}
		
		public float Height {
			get {
				return _height;
			}
		}
		
		public float Offset {
			get {
				return _offset;
			}
		}
	}
}
