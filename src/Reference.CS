using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

public class PathSearcher
{
	public static float MAX_WORK_TIME = 0.025f;

	private PSField _field;
	private static float _workingTime;
	private static float _lastTime;
	public static Vertex.VectorComparer _comparer = new Vertex.VectorComparer();

	public PathSearcher (PSField field)
	{
		_field = field;
	}
	
	public static void ResetWorkingTime ()
	{
		_workingTime = 0;
	}

	// find path from start vertex to finish vertex
	public bool GetBestPath (Vertex.Vector startV, Vertex.Vector finishV, out LinkedList<Vertex.Vector> path)
	{
		Vertex start = new Vertex (startV);
		Vertex finish = new Vertex (finishV);

		path = new LinkedList<Vertex.Vector> ();

		if (_field.IsWall (finish.vector) || _field.IsWall (start.vector)) {
			return false;
		}
		
		// open list = {start}, the set of tentative vertexes to be evaluated.
		PriorityQueue<Vertex> open = new PriorityQueue<Vertex> ();
		// closed list = {}, the set of vertexes already evaluated.
		SortedList<Vertex.Vector, Vertex> openSortedList = new SortedList<Vertex.Vector, Vertex> (_comparer);
		SortedList<Vertex.Vector, Vertex> closed = new SortedList<Vertex.Vector, Vertex> (_comparer);

		
		Vertex startClone = start;
		startClone.g = 0;         // Cost from start along best known path.

		// Estimated total cost from start to goal through y.
		startClone.h = GoalDistEstimate (startClone, finish); // Estimated distance from start to goal.
		startClone.f = startClone.g + startClone.h;
		
		open.Enqueue (startClone); // Add the start vertex to the open list.
		openSortedList.Add (startClone.vector, startClone);
		
		_lastTime = Time.realtimeSinceStartup;

		// sorted open set length for termination condition. Shorthand for open.Count
		int openLength = 1;

		while (!open.isEmpty) { 
			if (openLength > 1000) {   // termination condition
				return false;
			}
	
			Vertex current = open.Dequeue();   // current equals the node in open having the lowest f value
			openSortedList.Remove (current.vector); // Remove the lowest f value and g value from open list (to fix exception if a start and target node are the same)

			openLength--; // Part of sorted open set length.		
			
			if (finish.Equals (current)) {
				// The goal node was found, so construct the path to return.
				// Uses node.next to trace from goal to start.
				Vertex node = current;   // set node to the goal
				while (!start.Equals (node)) {  // Start at the goal and follow the parent nodes back to the start.
					path.AddLast (node.vector);
					if (!closed.TryGetValue (node.next.vector, out node)) {
						return false;
					}
				}
				path.AddLast (start.vector);    // add the start to the path
				return true;    // a path was found from start to finish
			}
			
			// add nearby vertexes

			for (int x = -1; x < 2; x++) {
				for (int y = -1; y < 2; y++) {
					// working time control
					_workingTime += Time.realtimeSinceStartup - _lastTime;
					_lastTime = Time.realtimeSinceStartup;
					if (MAX_WORK_TIME < _workingTime) {
						return false;
					}

					int dist = x * x + y * y;
					if (dist == 0) {
						continue; // skip itself
					}


					// Add the vertex that the neighbour sends info to.	
					Vertex.Vector v = new Vertex.Vector (current.vector.x + x, current.vector.y + y);
					bool isWall = _field.IsWall (v.x, v.y);
					int cost = _field.GetWeight (v);
					
	
					if (!isWall) {
						int tmpG = current.g + dist + cost;

						bool inOpen = false;
						bool inClosed = false;
						Vertex tmpV = null;

						// Check if the neighbour is in the closed list. If it is, don't go any further.
						inClosed = closed.TryGetValue (v, out tmpV);
						if (!inClosed) {
							inOpen = openSortedList.TryGetValue (v, out tmpV);
						}

						if (inOpen || inClosed) {
							// The vertex may have been added to the closed or open list before, but it might be worthwhile to update it if the cost we about to add is smaller than the stored one.
							if (tmpV.g <= tmpG) {
								continue;
							}
						} else { // The node has not been searched before
							tmpV = new Vertex (v);
						}

						tmpV.next = current; // Register the new better path
						tmpV.g = tmpG;
						tmpV.h = GoalDistEstimate (tmpV, finish);
						tmpV.f = tmpV.g + tmpV.h;

						if (inClosed) {
							closed.Remove (v); // Since it already exists in the closed list, it needs to be removed and added in open
						}

						if (!inOpen) { 
							open.Enqueue (tmpV);
							openSortedList.Add (v, tmpV);
							
							// Part of sorted open set length:
							openLength++;
						}
					}

				}
			}
	
			closed.Add (current.vector, current); // Add the node to the closed list.
		}

		// If there is no node in the open list, the path doesn't exist.
		return false;
	}

	// Find all vertexes in field which are available from startV
	// result: area
	public bool GetFreeAreaForPath (Vertex.Vector startV, int minRadius, int maxRadius, out Vertex.Vector[] area)
	{
		Vertex start = new Vertex (startV);

		if (_field.IsWall (start.vector)) {
			area = null;
			return false;
		}

		// open list = {start}, the set of tentative vertexes to be evaluated.
		SortedList<Vertex.Vector, bool> result = new SortedList<Vertex.Vector, bool> (_comparer);
		SortedList<Vertex.Vector, Vertex> openSortedList = new SortedList<Vertex.Vector, Vertex> (_comparer);
		SortedList<Vertex.Vector, Vertex> closed = new SortedList<Vertex.Vector, Vertex> (_comparer);
		
		
		Vertex startClone = start;
		openSortedList.Add (startClone.vector, startClone);

		int maxDistSqr = maxRadius * maxRadius;
		int minDistSqr = minRadius * minRadius;

		while (openSortedList.Count != 0) {
			Vertex current = openSortedList.Values [openSortedList.Count - 1];

			// termination condition
			if (GoalDistEstimate (current, start) >= maxDistSqr) {
				openSortedList.Remove (current.vector); // Remove the lowest f value and g value from open list (to fix exception if a start and target node are the same)
				closed.Add (current.vector, current); // Add the node to the closed list.

				continue;
			}
			
			// add nearby weights
			for (int x = -1; x < 2; x++) {
				for (int y = -1; y < 2; y++) {
					int dist = x * x + y * y;
					if (dist == 0) {
						continue; // skip itself
					}
					
					// Add the weight cell that the current is sending info to.
					Vertex.Vector v = new Vertex.Vector (current.vector.x + x, current.vector.y + y);
					bool isWall = _field.IsWall (v.x, v.y);
					if (isWall) {
						continue;
					}

					bool inOpen = false;
					bool inClosed = false;
					Vertex tmpV = null;

					// Check if the neighbour is in the closed list. If it is, don't go any further.
					inClosed = closed.TryGetValue (v, out tmpV);
					if (inClosed) {
						continue;
					}
					inOpen = openSortedList.TryGetValue (v, out tmpV);

					if (!inOpen) {
						tmpV = new Vertex (v);
						openSortedList.Add (v, tmpV);

						if (!result.ContainsKey (v)) {
							if (GoalDistEstimate (tmpV, start) >= minDistSqr) {
								result.Add (v, true);
							}
						}
					}
				}
			}

			openSortedList.Remove (current.vector); // Remove the lowest f value and g value from open list (to fix exception if a start and target node are the same)
			closed.Add (current.vector, current); // Add the node to the closed list.
		}

		IList<Vertex.Vector> rVertexes = result.Keys;

		area = new Vertex.Vector[rVertexes.Count];
		int ind = 0;
		foreach (var vertex in rVertexes) {
			area [ind++] = vertex;
		}

		return true;
	}
	
	// Find all vertexes in field which are available from startV
	// result: area
	public void GetFreeArea (Vertex.Vector startV, int minRadius, int maxRadius, bool sortByDist, out Vertex.Vector[] area)
	{
		Vertex start = new Vertex (startV);

		// open list = {start}, the set of tentative vertexes to be evaluated.
		SortedList<Vertex.Vector, Vertex> result = new SortedList<Vertex.Vector, Vertex> (_comparer);
		SortedList<Vertex.Vector, Vertex> openSortedList = new SortedList<Vertex.Vector, Vertex> (_comparer);
		SortedList<Vertex.Vector, Vertex> closed = new SortedList<Vertex.Vector, Vertex> (_comparer);

		Vertex startClone = start;
		openSortedList.Add (startClone.vector, startClone);

		int maxDistSqr = maxRadius * maxRadius;
		int minDistSqr = minRadius * minRadius;

		while (openSortedList.Count != 0) {
			Vertex current = openSortedList.Values [openSortedList.Count - 1];
			
			// add nearby weights
			 
			if (GoalDistEstimate (current, start) < maxDistSqr) {
				for (int x = -1; x < 2; x++) {
					for (int y = -1; y < 2; y++) {
						int dist = x * x + y * y;
						if (dist == 0) {
							continue; // skip itself
						}
						
						// Add the weight cell that the current is sending info to.
						Vertex.Vector v = new Vertex.Vector (current.vector.x + x, current.vector.y + y);
						bool isWall = _field.IsWall (v.x, v.y);

						bool inOpen = false;
						bool inClosed = false;
						Vertex tmpV = null;

						// Check if the neighbour is in the closed list. If it is, don't go any further.
						inClosed = closed.TryGetValue (v, out tmpV);
						if (inClosed) {
							continue;
						}

						// Check if the neighbour is in the open list.
						inOpen = openSortedList.TryGetValue (v, out tmpV);
						if (!inOpen) {
							tmpV = new Vertex (v);
							openSortedList.Add (v, tmpV);
							
							if (!isWall) {
								if (!result.ContainsKey (v)) {
									tmpV.f = GoalDistEstimate (tmpV, start);
									if (tmpV.f >= minDistSqr) {
										result.Add (v, tmpV);
									}
								}
							}
						}
					}
				}
			}

			openSortedList.Remove (current.vector); // Remove the lowest f value and g value from open list (to fix exception if a start and target node are the same)
			closed.Add (current.vector, current); // Add the node to the closed list.
		}

		List<Vertex> rVertexes = result.Values.ToList ();

		if (sortByDist) {
			rVertexes.Sort ();
		}
		
		area = new Vertex.Vector[rVertexes.Count];
		int ind = 0;
		foreach (var vertex in rVertexes) {
			area [ind++] = vertex.vector;
		}
	}

	private int GoalDistEstimate (Vertex v1, Vertex v2)
	{
		int dx = v1.vector.x - v2.vector.x;
		int dy = v1.vector.y - v2.vector.y;
		int dist = dx * dx + dy * dy;
		return dist;
	}

	// Calculate squared distance beetween two vertexes
	public static int GoalDistEstimate (Vertex.Vector v1, Vertex.Vector v2)
	{
		int dx = v1.x - v2.x;
		int dy = v1.y - v2.y;
		int dist = dx * dx + dy * dy;
		return dist;
	}
}

public class PriorityQueue<T> : IEnumerable<T>, System.Collections.IEnumerable where T : IComparable<T>
{
	private LinkedList<T> _items;

	public PriorityQueue ()
	{
		_items = new LinkedList<T> ();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
	{
		return GetEnumerator ();
	}

	public bool isEmpty
	{
		get
		{ 
			return 0 == _items.Count; 
		}
	}
	
	public void Enqueue (T item)
	{
		if (isEmpty) {
			_items.AddFirst (item);
			return;
		}
		
		LinkedListNode<T> current = _items.First;
		
		while (current != null && current.Value.CompareTo (item) < 0) {
			current = current.Next;
		}
		if (current == null) {
			_items.AddLast (item);
		} else {
			_items.AddBefore (current, item);
		}
	}
	
	public T Dequeue ()
	{
		T result = _items.First.Value;
		_items.RemoveFirst ();
		return result;
	}
	
	public T Top ()
	{
		T result = _items.First.Value;
		return result;
	}
	
	public IEnumerator<T> GetEnumerator ()
	{
		return _items.GetEnumerator ();   
	}

	public override string ToString ()
	{
		string str = String.Empty;
		LinkedListNode<T> current = _items.First;

		while (current != null) {
			str += " " + current.Value;
			current = current.Next;
		}

		return str;
	}
}

public class Vertex : IComparable<Vertex>
{
	// ---------------------------------------------------------- properties
	public Vector vector;
	public int f;           // Estimated movement cost of start path going through vertex n to goal.
	public int g;           // Movement cost from start to vertex n.
	
	public int h;           // Estimated movement cost from vertex n to goal.
	
	public Vertex next;    // Parent vertex. Used to reconstruct the path.
	
	// ---------------------------------------------------------- constructor
	public Vertex ()
	{
	}
	
	public Vertex (int x, int y)
	{
		vector = new Vector (x, y);
	}
	
	public Vertex (Vector vector)
	{
		this.vector = vector;
	}

	public int CompareTo (Vertex other)
	{
		return f > other.f ? 1 : f < other.f ? -1 : 0;
	}
	
	public override string ToString ()
	{
		return string.Empty + f + " {" + vector.x + "," + vector.y + "}";
	}
	
	// ---------------------------------------------------------- methods
	public bool Equals (Vertex other)
	{
		return other.vector.x == vector.x && other.vector.y == vector.y;
	}
	
	public bool Equals (Vector other)
	{
		return other.x == vector.x && other.y == vector.y;
	}

	public Vertex Copy ()
	{
		return new Vertex (vector.x, vector.y) { f = f, g = g, h = h, next = next };
	}

	public class VectorComparer : IComparer<Vector>
	{
		public int Compare (Vector x, Vector y)
		{
			return x.h > y.h ? 1 : x.h < y.h ? -1 : 0;
		}
	}

	public struct Vector
	{
		public int x;
		public int y;
		public int h;
		
		public Vector (int x, int y)
		{
			this.x = x;
			this.y = y;
			h = 1000 + x + (1000 + y) * 10000;
		}
	}
}

public static class Reference
{
	static Dictionary<Type, Dictionary<string, ReferenceItem>> refs = new Dictionary<Type, Dictionary<string, ReferenceItem>> ();
	static Dictionary<Type, object> refsAsLists = new Dictionary<Type, object> ();
	static Dictionary<Type, object> refsAsDicts = new Dictionary<Type, object> ();
	
	private static XmlDocument xmlElements;
	private static XmlElement xmlElementsRoot;

	static char[] delimiters = new char[] { ' ', ',' };
	static char[] delimiterChars = new char[] { ',' };
	
	static bool debug = false;

	public static bool built = false;
	
	public static void Reset ()
	{
		refs = new Dictionary<Type, Dictionary<string, ReferenceItem>> ();
		refsAsLists.Clear ();
		refsAsDicts.Clear ();
	}

	public static List<T> GetList<T> () where T : ReferenceItem
	{
		if (!refsAsLists.ContainsKey (typeof(T))) {
			refsAsLists [typeof(T)] = refs [typeof(T)].Values.Cast<T> ().ToList ();
		}
		
		return refsAsLists [typeof(T)] as List<T>;
	}
	
	public static Dictionary<string, T> GetDictionary<T> () where T : ReferenceItem
	{
		if (!refsAsDicts.ContainsKey (typeof(T))) {
			refsAsDicts [typeof(T)] = refs [typeof(T)].Values.ToDictionary (i => i.id, i => i as T);
		}
		
		return refsAsDicts [typeof(T)] as Dictionary<string, T>;
	}
	
	public static T Get<T> (string id) where T : ReferenceItem
	{
		return (T)refs [typeof(T)] [id];
	}

    public static T Find<T>(string id) where T : ReferenceItem
    {
        if (refs.ContainsKey(typeof(T)) && refs[typeof(T)].ContainsKey(id))
        {
            return (T)refs[typeof(T)][id];
        }

        return null;
    }

	public static T GetReferenceById<T> (string id, ref T reference, ref bool referenceValid) where T : ReferenceItem
	{
		if (referenceValid && reference == null) {
			reference = Find<T> (id);
			referenceValid = (null == reference) ? false : true;
		}

		return reference;
	}

	public static void BuildFromPath (string path, string baseName)
	{
		TextAsset textAsset = AssetBundlesUtils.LoadTextAsset (path + baseName);
		
		int numFiles = 0;
		if (!int.TryParse (textAsset.text, out numFiles))
			return;
		
		List<TextAsset> texts = new List<TextAsset> (numFiles);
		for (int i = 0; i <= numFiles; i++) {
			TextAsset text = AssetBundlesUtils.LoadXmlTextAsset (path + baseName + i);
			texts.Add (text);
		}

		Build (texts.ToArray ());
	}
	
	public static void Build (TextAsset[] xmlRefFiles)
	{
		xmlElements = new XmlDocument ();
		xmlElementsRoot = xmlElements.CreateElement ("fragments");
		xmlElements.AppendChild (xmlElementsRoot);

		Assembly assembly = Assembly.GetExecutingAssembly ();
		foreach (TextAsset textAsset in xmlRefFiles) {
			XmlDocument xmlDoc = new XmlDocument ();
			xmlDoc.Load (XmlReader.Create (new MemoryStream (UTF8Encoding.UTF8.GetBytes (textAsset.text))));
		
			XmlElement root = xmlDoc.DocumentElement;
		
			//Reading xml
			if (root.HasChildNodes) {
				foreach (XmlNode xmlEntityNode in root.ChildNodes) {
				
					//Filling refs
					if (debug) {
					}
				
					XmlNode records = xmlEntityNode.SelectSingleNode ("records");
					if (records.HasChildNodes) {
						foreach (XmlNode record in records.ChildNodes) {
							XmlAttributeCollection attributes = record.Attributes;
						
							if (attributes ["refClass"] == null) // not parsed Node (old converter node)
								continue;
						
							string id = attributes ["id"].Value;
							string className = attributes ["refClass"].Value;
						
							if (string.IsNullOrEmpty (className)) {
								return;
							}
						
							Type type = assembly.GetType (className);
							if (type == null)
								throw new Exception (string.Format ("Entity class {0} not found in assembly.", className));

							ReferenceItem referenceItem = null;
							if (refs.ContainsKey (type) && refs [type].ContainsKey (id))
								referenceItem = refs [type] [id];

							if (referenceItem == null) {
								referenceItem = (ReferenceItem)Activator.CreateInstance (type, new object[] { id });
							}
						
							foreach (XmlAttribute attibute in attributes) {
								FieldInfo field = type.GetField (attibute.Name);
								if (field != null) {
									object value = DeserializeAttribute (attibute.Value, field.FieldType, id);
									if (value != null)
										field.SetValue (referenceItem, value);
									else
										throw new Exception (string.Format ("Cannot import field/property value in {0}.{1}={2}", id, attibute.Name, attibute.Value));
								} else {
									PropertyInfo property = type.GetProperty (attibute.Name);
									if (property != null) {
										object value = DeserializeAttribute (attibute.Value, property.PropertyType, id);
										if (value != null)
											property.SetValue (referenceItem, value, null);
										else
											throw new Exception (string.Format ("Cannot import field/property value in {0}.{1}={2}", id, attibute.Name, attibute.Value));
									} else {
										Debug.LogWarning ("Class " + type.Name + ". Attribute " + attibute.Name);
										throw new Exception (string.Format ("Invalid ref field/property: {0}.", attibute.Name));
									}
								}
							}
						
							AddRef (type, referenceItem, id);
						
							//Filling refs - END
						}
					}
				}
			}
		}
		
		refsAsLists.Clear ();
		refsAsDicts.Clear ();
		
		foreach (var type in refs.Keys) {
			MethodInfo method = type.GetMethod ("OnDeserialized");
			foreach (ReferenceItem referenceItem in refs[type].Values) {
				if (method != null)
					method.Invoke (referenceItem, null);
			}
		}
		
		built = true;
	}
	
	private static void AddRef (Type refClass, ReferenceItem refEntity, string refId)
	{
		if (refClass != null) {
			if (!refs.ContainsKey (refClass)) //if doesn't exist create new
				refs [refClass] = new Dictionary<string, ReferenceItem> ();
		
			refs [refClass] [refId] = refEntity; //store refEntity
		
			AddRef (refClass.BaseType, refEntity, refId);
		}
	}

	private static object DeserializeAttribute (string strAttributeValue, Type dstAttributeType, string refId)
	{
		if (dstAttributeType.IsPrimitive) {
			strAttributeValue = strAttributeValue.Replace (",", "."); // for num formats
		}
		
		if (dstAttributeType.Name == "List`1") //convert List<string>
		{
			return strAttributeValue.Split (delimiters).ToList ();
		} else if (dstAttributeType.Name == "XmlElement") //insert xml node
		{
			XmlElement xmlEl = null;
			xmlEl = xmlElements.CreateElement ("element");
			try {
				xmlEl.InnerXml = strAttributeValue;
			} catch (Exception e) {
				Debug.LogError ("Error parsing xmlParams node for " + refId + ": " + strAttributeValue + ". " + e.Message);
			}

			return xmlElementsRoot.AppendChild (xmlEl);
		} else if (dstAttributeType.IsEnum) {
			return Enum.Parse (dstAttributeType, strAttributeValue, true);
		}
		
		
		try {
			FormatterConverter converter = new FormatterConverter ();
			return converter.Convert (strAttributeValue, dstAttributeType);
		} catch {
			return null;
		}
	}
	
	public static List<ClassHeroRef> DeserializeHeroes (string idsStr)
	{
		List<ClassHeroRef> refsList = new List<ClassHeroRef> ();
		
		string[] refIds = idsStr.Split (delimiterChars);
		for (int i = 0; i < refIds.Length; i++) {
			ClassHeroRef reference = Find<ClassHeroRef> (refIds [i]);
			if (reference != null)
				refsList.Add (reference);
		}
		
		return refsList;
	}
}
public class AbilityRef : ReferenceItem
{
	public string classAbility;
	public XmlElement paramsAbility;
	public float cooldown;
	public float castTime;
	public ActorTargets targets;
	public string ownerId;
	public bool passive;
	public string castAnimation;
	public List<string> sounds;
	public List<string> effects;

	public AbilityRef (string id) : base (id)
	{
	}

}

public class AbilityHeroRef : AbilityRef
{
	public string nameId;
	public string descriptionId;
	public string upgradeDescriptionId;
	public string prevId;
	public int x;
	public int y;
	public int slot;
	public int pointRequired;
	public string iconPrefabName;
	public bool draggable;
	
	public string v1;
	public string v2;
	public string v3;
	public string v4;
	public string v5 = string.Empty;
	public int rank;

	public string[] _strParams;

	public AbilityHeroRef (string id) : base (id)
	{
	}
	
	public string name
    {
        get{return Zenmetor.Localization.Strings.GetString(nameId);}
		private set { }
	}
	
	public string description
    {
        get { return string.Format(Zenmetor.Localization.Strings.GetString(descriptionId), _strParams); }
        private set { }
	}
	
	public string upgradeDescription
    {
        get { return string.Format(Zenmetor.Localization.Strings.GetString(upgradeDescriptionId), _strParams); }
        private set { }
	}

	public override void OnDeserialized ()
	{
		_strParams = new string[6] { cooldown.ToString (), v1, v2, v3, v4, v5 };

		base.OnDeserialized();
	}
}

public class AbilityMonsterRef : AbilityRef
{
	public bool forCustomBehaviour;
	public bool skipFirstCast;

	public AbilityMonsterRef (string id) : base (id)
	{
	}
}

public class AttackRef : ReferenceItem
{
	public XmlElement paramsAbility;
	public List<string> effects;

	public AttackRef (string id) : base (id)
	{
	}
}

public class AchievementGCRef : ReferenceItem
{
	public string nameId;
	public string descriptionId;
	public string texture;
	public string gcId;
	public int maxValue;
	public string param1;
	public string param2;
	public AchievementType type;
	public AchievementContext context;
	
	public AchievementGCRef (string id) : base (id)
	{
	}
	
	public string name
    {
        get { return Zenmetor.Localization.Strings.GetString(nameId); }
        private set { }
	}
	
	public string description
    {
        get { return Zenmetor.Localization.Strings.GetString(descriptionId); }
        private set { }
	}
}

public class BattleRef : ReferenceItem
{
	public string sceneId;
	public string encounterId;

	public int difficultyLevel;
	public int xpReward;
		
	public int softReward;

	public float diffMobScaleDMG;
	public float diffMobScaleHP;

	public class LootConf
	{
		public List<float> rarities;
		public List<float> currencyRarities;
		public List<ItemTypeRef> itemTypes;
		public List<ItemRef> items;

		public int minLevel;
		public int maxLevel;
	}

	public XmlElement loot;
	public XmlElement currencies;

	public int minAmount;
	public int maxAmount;

	public int minLevel;
	public int maxLevel;
	
	public float r_1_p;
	public float r_2_p;
	public float r_3_p;
	public float r_4_p;
	public float r_5_p;
	
	public int hardReward;

	public List<string> lootIds;
	public int minBag;
	public int maxBag;
	public int minInBag;
	public int maxInBag;
	public float c_r_1_p;
	public float c_r_2_p;
	public float c_r_3_p;
	public float c_r_4_p;
	public float c_r_5_p;

	public string titleId;
	public string descriptionId;

	public string recommendedHeroId;

	public float missionCooldownTime;

	public List<string> loadingTags;
	public string loadingKey;
	
	public int reviveHeroHardMin;
	public int reviveHeroHardMax;

	public int revivePartyHardMin;
	public int revivePartyHardMax;

	public string title
    {
        get { return Zenmetor.Localization.Strings.GetString(titleId); }
        private set { }
	}

	public string description
    {
        get { return Zenmetor.Localization.Strings.GetString(descriptionId); }
        private set { }
	}

	public BattleRef (string id) : base (id)
	{
	}
	
	public LootConf lootConf;
	public override void OnDeserialized ()
	{
		base.OnDeserialized ();

		lootConf = ActorXmlHelper.GetLootConf (this);
		
		if (lootIds.Count == 1 && String.IsNullOrEmpty (lootIds [0]))
			lootIds.Clear ();
	}
}

public class ExtraModelData
{
	public string prefabName;
	public DummyMgr.Type dummyType;
	public VFXRef vfxRef;
	
	public ExtraModelData (string prefabName, DummyMgr.Type dummyType, VFXRef vfxRef)
	{
		this.prefabName = prefabName;
		this.dummyType = dummyType;
		this.vfxRef = vfxRef;
	}
}

public class ClassRef : ReferenceItem
{
	public string deathSoundId;
	public string hitSoundId;
	public string attackSoundId;
	public string tapSoundId;
	public string orderSoundId;
	
	public float baseHP;
	public float hpPerLevel;
	public float fireRate;
	// for monsters: 30% = 30 (100% = 100)
	// for heroes: 1. ex. 30% = 0.3
	public float hitRate;
	public float critRate;
	public float critRateCoef;
	
	public float blockRate;
	public float dodgeRate;

	public float aggro;	
	public float aggroDamage;
	public bool healer;
	public ActorTargets targets;

	public float defence;
	public float magicDefence;
	
	public XmlElement immune;
	
	public int minimumPartyLevel;
	
	public string attackId1 ="";
	public string attackId2 = "";
	public float xpRate;

	//attack params
	public float damage;
	public float damagePerLevel;
	public DamageType damageType;
	public float offHandPower;
	public float speed;
	public float scale;
	public float autoAttackCooldown;
	public float attackDistance;
	public float autoAttackDistance;
	
	//Collider params
	public float agentSize;
	public float selectionSize;
	public HealthBar.Type healthBar = HealthBar.Type.MONSTER;
	
	//Model params
	public string modelPrefabName;
	
	//Animations
	public string mainHandAnimation;
	public string offHandAnimation;
	public string critAnimation;
	public string offHandCritAnimation;
	public string deathAnimation;
	public float deathDivingTime;
	
	//Effects    
	public XmlElement FXs;
	public List<ExtraModelData> FXsParsed;
	
	public ClassRef (string id) : base (id)
	{
	}
	
	public override void OnDeserialized ()
	{
		base.OnDeserialized ();
		
		FXsParsed = ActorXmlHelper.FXs (FXs);
	}
}

public class ClassHeroRef : ClassRef
{
	public string nameId;
	public string descriptionId;
	
	public List<string> guiSlotToCategory;
	public List<string> guiSlotToSlot;
	public List<string> guiSlotToGuiSlots;

	public string texturePortrait;
		
	public Dictionary<ItemSlotGUI, ItemCategory> guiSlotToCategoryMap = new Dictionary<ItemSlotGUI, ItemCategory>();
	public Dictionary<ItemSlotGUI, ItemSlot> guiSlotToSlotMap = new Dictionary<ItemSlotGUI, ItemSlot>();
	public Dictionary<ItemSlotGUI, List<ItemSlotGUI>> guiSlotsHighlighting = new Dictionary<ItemSlotGUI, List<ItemSlotGUI>>();

	public List<string> hidedGuiSlots;
	public List<ItemSlotGUI> hidedGuiSlotsList = new List<ItemSlotGUI>();

	public Sex sex;
	public enum Sex
	{
		female,
		male
	}

	public string ribbonTextId;
	public string ribbonText
    {
        get { return Zenmetor.Localization.Strings.GetString(ribbonTextId); }
        private set { }
	}

	public string ribbonColour;
	public Color colourRibbon;

	public ClassHeroRef (string id) : base (id)
	{
	}

	public string name
    {
        get { return Zenmetor.Localization.Strings.GetString(nameId); }
        private set { }
	}
	
	public string description
    {
        get { return Zenmetor.Localization.Strings.GetString(descriptionId); }
        private set { }
	}

	public override void OnDeserialized ()
	{
		base.OnDeserialized ();
		
		for (int i = 0; i < 7; i++) // Better using explicit indexes instead of array contains to make possible declare a categories disorder
		{
			guiSlotToCategoryMap [(ItemSlotGUI)i] = (ItemCategory)Enum.Parse (typeof(ItemCategory), guiSlotToCategory [i]);
		}

		for (int i = 0; i < 7; i++) // Better using explicit indexes instead of array contains to make possible declare a categories disorder
		{
			string[] guiSlotsStr = guiSlotToGuiSlots[i].Split(new char[]{';'});

			List<ItemSlotGUI> slots = new List<ItemSlotGUI>();

			foreach(string str in guiSlotsStr)
			{
				ItemSlotGUI slot = (ItemSlotGUI)Enum.Parse(typeof(ItemSlotGUI), str);
                slots.Add(slot);
			}

			guiSlotsHighlighting[(ItemSlotGUI)i] = slots;
		}

		
		for (int i = 0; i < 7; i++) // Better using explicit indexes instead of array contains to make possible declare a categories disorder
		{
			guiSlotToSlotMap [(ItemSlotGUI)i] = (ItemSlot)Enum.Parse (typeof(ItemSlot), guiSlotToSlot [i]);
		}

		foreach (string slot in hidedGuiSlots)
		{
			if (slot != String.Empty)
			{
				ItemSlotGUI guiSlot = (ItemSlotGUI) Enum.Parse(typeof (ItemSlotGUI), slot);
				hidedGuiSlotsList.Add(guiSlot);
			}
		}

		colourRibbon = new Color();

		string[] colours = ribbonColour.Split(new char[]{','});

		colourRibbon.r = Convert.ToSingle(colours[0]) / 255.0f;
		colourRibbon.g = Convert.ToSingle(colours[1]) / 255.0f;
		colourRibbon.b = Convert.ToSingle(colours[2]) / 255.0f;
		colourRibbon.a = 1;

		healthBar = HealthBar.Type.HERO;
	}

}
