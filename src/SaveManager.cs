/*
 * Saves game state as one XML document and loads it back. Save gathers core entities, map
 * entities, missions, timers and fog of war into Data. It serializes each section on its own,
 * strips each section's outer wrapper, caches the text, and writes the fragments into a hand-built
 * Data document. Load reads that document with a single Data serializer, then Configurate pushes
 * each part back into core, map, timers and missions. saveTypes selects which sections are
 * re-serialized on the next save; unflagged sections reuse their cached text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml; 
using System.Xml.Serialization;
using UnityEngine;
using static AJavaTools;

public class SaveManager
{
	/// <summary>
	/// Bit flags, one per save section; All is 31, the OR of 1, 2, 4, 8 and 16.
	/// </summary>
	[Flags]
	public enum SaveType
	{
		None	= 0,
		Core	= 1,
		Map		= 2,
		Missions	= 4,
		Timers	= 8,
		FogOfWar = 16,
		All		= 31
	};
	
	public enum SaveResult
	{
		UNDEF,
		SUCCESSFULLY,
		IOEXEPTION,
		OTHER_EXEPTION
	}

	/// <summary>
	/// Deserialization target for the save file. Its field names are the element names
	/// WriteSerializedData writes, so the two must stay in step.
	/// </summary>
	public class Data
	{
		public List<Entity> entitiesMap;
		public List<Entity> entitiesCore;
		public MissionManager.SaveData missionsData;
		public GlobalTimers.SaveData timersData;
		public byte[] fowData;
	}
	
	/// <summary>
	/// Cached XML fragments, one per section, reused when a section is neither flagged nor empty.
	/// </summary>
	public class SerializedData
	{
		public string map = string.Empty;
		public string core = string.Empty;
		public string missions = string.Empty;
		public string timers = string.Empty;
		public string fow = string.Empty;
	}

	/// <summary>
	/// Static, so writes are serialized across every SaveManager instance.
	/// </summary>
	private static object _lock 	= new object();
	private CoreContext _core;
	private MapContext _map;
	private Data _data		= new Data();
	private SerializedData _serializedData = new SerializedData();
	private XmlSerializer _serializer;
	private XmlSerializer _coreEntityListSerializer;
	private XmlSerializer _mapEntityListSerializer;
	private XmlSerializer _missionsSerializer;
	private XmlSerializer _timersSerializer;
	private XmlWriterSettings _writerSettings = new XmlWriterSettings();
	public FlagsWrapper<SaveType> saveTypes = new FlagsWrapper<SaveType>(SaveType.All);
	
	public byte[] fowData {
		get {
			return _data.fowData;
		}
		set {
			_data.fowData = value;
		}
	}
	
	public SaveManager(CoreContext core, MapContext map)
	{
		_core = core;
		_map = map;

		// The extra types are passed to every serializer so that subclasses inside the entity
		// lists and save data can be written and read.
		Type[] types = Factory.Types();
		_serializer = new XmlSerializer(typeof(Data), types);
		_coreEntityListSerializer = new XmlSerializer(typeof(List<Entity>), types);
		_mapEntityListSerializer = new XmlSerializer(typeof(List<Entity>), types);
		_missionsSerializer = new XmlSerializer(typeof(MissionManager.SaveData), types);
		_timersSerializer = new XmlSerializer(typeof(GlobalTimers.SaveData), types);
		
		_writerSettings.Indent = true;
		_writerSettings.OmitXmlDeclaration = true;
	}
	
	/// <summary>
	/// Rebuilds default core and map entities first, so the captured mission and timer data match
	/// them, then saves through the app.
	/// </summary>
	public void Reset()
	{
		_data = new Data();
		
		_core.SetDefaultEntities();
		MapBuilder.SetDefaultMapEntities(_map);
		_core.missionManager.GetSavingData(out _data.missionsData);
		_data.timersData = _core.app.globalTimers.Serialize();
		GameAnalytics.LogFlurry_TUTORIAL_STAGE_SAVE("Tutorial_start");
		_core.app.Save();
	}
	
	public bool Load()
	{
		byte[] dataBuffer = null;
		bool loadResult = true;

		// A read exception, a null buffer or an empty buffer all count as no save, and Load
		// returns false.
		try {
			dataBuffer = StorageManager.ReadFromLocation(Path.Combine(GameInfo.GetFilesPath(), App.saveFileName));
		} catch(Exception){
			loadResult = false;
		}

		loadResult = loadResult && dataBuffer != null && dataBuffer.Length > 0;
		
		if(loadResult)
		{
			MemoryStream stream = new MemoryStream(dataBuffer);
			// Exceptions from deserialization and from Configurate are both swallowed and end in
			// false.
			try {
				_data = (Data)_serializer.Deserialize(stream);
				return Configurate();
			}
			catch(Exception){}
		}
		return false;
	}
	
	/// <summary>
	/// Steps run in order and stop at the first failure, leaving any earlier steps already applied.
	/// </summary>
	private bool Configurate()
	{
		if (!_core.ConfigurationEntities(_data.entitiesCore))
			return false;

		// When the globalMap feature version is deprecated, saved map, mission and fog data are
		// dropped and defaults rebuilt. Saved timers are then finished or replaced, and the
		// current version is recorded.
		if(_core.features.IsVersionDeprecated("globalMap", _core.app.conf.features.versions))
		{
			MapBuilder.SetDefaultMapEntities(_map);
			_core.missionManager.GetSavingData(out _data.missionsData);
			// Non-tutorial players, and tutorial players who have reached the FightTutr stage, get
			// the second tutorial battle's mission marked as won.
			if(!_core.isTutorial || (int)_core.tutorial.stageCompleted >= (int)Tutorial.Stage.FightTutr)
			{
				Mission tutorFightMission = _core.missionManager.FindMissionByBattleId(_core.app.conf.tutorial.secondBattleId);
				var tutorFightBattle = Reference.Get<BattleRef>(_core.app.conf.tutorial.secondBattleId);
				if(tutorFightMission != null && tutorFightBattle != null)
				{
					tutorFightMission.HandleBattleResult(tutorFightBattle, BattleResult.Win);
				}
			}
			_data.fowData = null;
			// Saved timers that load are finished at once; if they fail to load, a fresh timer
			// snapshot replaces them.
			if(_core.app.globalTimers.Deserialize(_data.timersData))
			{
				_core.app.globalTimers.FinishAllTimers();
			}
			else
			{
				_data.timersData = _core.app.globalTimers.Serialize();
			}
			
			_core.features.SetFeatureVersionByName("globalMap", _core.app.conf.features.versions);
			return true;
		}
		
		if (!MapBuilder.ConfigurateEntities(_map, _data.entitiesMap))
			return false;
		
		if (!_core.app.globalTimers.Deserialize(_data.timersData))
			return false;
		
		if (!_core.missionManager.ApplySavedData(_data.missionsData))
			return false;
		
		return true;
	}
	
	private string ReadString(MemoryStream stream)
	{
		stream.Position = 0;
		StreamReader output = new StreamReader(stream);
		return output.ReadToEnd();
	}
	
	/* 	The function splits header from the whole serialized data(xml structure).
	*/
	private string ExtractStringHeader(MemoryStream stream)
	{
		// Serializer output starts with an XML declaration and a root element. The code drops
		// everything up to the second '>' and from the last '<' onward, then trims.
		stream.Position = 0;
		StreamReader output = new StreamReader(stream);
		string header = output.ReadToEnd();
		if(header.Length <= 4)
			return header;

		// For example, "<?xml ...?><ArrayOfEntity><Entity/></ArrayOfEntity>" gives "<Entity/>". If
		// the markers are not in that order, the full text is returned unchanged.
		int beginIndex = header.IndexOf('>');
		if(beginIndex > 0)
			beginIndex = header.IndexOf('>', beginIndex + 1);
		
		int lastIndex = header.LastIndexOf('<');
		if(beginIndex > 0 && lastIndex > 0 && beginIndex < lastIndex)
		{
			header = header.Remove(0, beginIndex + 1);
			header = header.Remove(lastIndex - (beginIndex + 1));
			header = header.Trim();
		}
		return header;
	}

	private string ExtractXmlHeader(MemoryStream stream)
	{
		stream.Position = 0;
		XmlTextReader reader = new XmlTextReader(stream);
		reader.XmlResolver = null;
		reader.WhitespaceHandling = WhitespaceHandling.None;

		// Stepping into xml doc, omit XmlNodeType.XmlDeclaration and XmlNodeType.Whitespace
		// Suppose that a root node always exist
		if(reader.Read())
		{
			if(reader.NodeType == XmlNodeType.XmlDeclaration)
			{
				if(reader.Read() && reader.NodeType != XmlNodeType.Element)
				{
					Debug.LogError("Can't extract excessive header.");
					return string.Empty;
				}
			}
			else if(reader.NodeType != XmlNodeType.Element)
			{
				Debug.LogError("Can't extract excessive header.");
				return string.Empty;
			}
		}
		return reader.ReadInnerXml();
	}
	
	/// <summary>
	/// Fog data is refreshed only when the map has started and has fog. Otherwise the previous
	/// fowData, loaded or set through the property, is kept.
	/// </summary>
	private void UpdateDataForSave()
	{
		_data.entitiesCore = new List<Entity>(_core.entities.GetAll());
		MapBuilder.GetMapSave(_map, out _data.entitiesMap);
		
		if(_map != null && _map.started && 
		   _map.fogOfWar != null)
		{
			_data.fowData = _map.fogOfWar.Serialize();
		}
		
		_core.missionManager.GetSavingData(out _data.missionsData);
		_data.timersData = _core.app.globalTimers.Serialize();
	}
	
	/// <summary>
	/// Reuses one stream for every section, cleared with SetLength(0) before each one. A section is
	/// rebuilt when flagged or when its cache is still empty.
	/// </summary>
	private void UpdateSerializedData()
	{
		MemoryStream stream = new MemoryStream();
		
		if(saveTypes.Has(SaveType.Core) || string.IsNullOrEmpty(_serializedData.core))
		{
			_coreEntityListSerializer.Serialize(stream, _data.entitiesCore);
			_serializedData.core = ExtractStringHeader(stream);
		}
			
		if(saveTypes.Has(SaveType.Map) || string.IsNullOrEmpty(_serializedData.map))
		{
			stream.SetLength(0);
			_mapEntityListSerializer.Serialize(stream, _data.entitiesMap);
			_serializedData.map = ExtractStringHeader(stream);
		}
		
		if(saveTypes.Has(SaveType.Missions) || string.IsNullOrEmpty(_serializedData.missions))
		{
			stream.SetLength(0);
			_missionsSerializer.Serialize(stream, _data.missionsData);
			_serializedData.missions = ExtractStringHeader(stream);
		}
		
			// Timers are re-serialized on every save, whatever the flags say.
			stream.SetLength(0);
			_timersSerializer.Serialize(stream, _data.timersData);
			_serializedData.timers = ExtractStringHeader(stream);
		
		if(saveTypes.Has(SaveType.FogOfWar) || string.IsNullOrEmpty(_serializedData.fow))
		{
			stream.SetLength(0);
			// Null or empty fog data leaves the fow fragment empty, so the fowData element is
			// written with no content.
			if(_data.fowData != null && _data.fowData.Length > 0)
			{
				// fowData is written as base64 by a byte[] serializer; its wrapper is removed by
				// ExtractStringHeader and the fragment goes inside the fowData element.
				new XmlSerializer(typeof(byte[])).Serialize(stream, _data.fowData);
				_serializedData.fow = ExtractStringHeader(stream);			
			}
			else
			{
				_serializedData.fow = string.Empty;
			}
		}

		saveTypes.Reset(SaveType.All);
	}
	
	/// <summary>
	/// Wraps each cached fragment in the element named after its Data field, so Load's Data
	/// serializer can read the result back.
	/// </summary>
	public void WriteSerializedData(MemoryStream stream)
	{
		TextWriter output = new StreamWriter(stream);
		output.WriteLine("<?xml version=\"1.0\" encoding=\"us-ascii\"?>");
		output.WriteLine("<Data xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
		
		output.WriteLine("<entitiesCore>");
		output.WriteLine(_serializedData.core);
		output.WriteLine("</entitiesCore>");
		
		output.WriteLine("<entitiesMap>");
		output.WriteLine(_serializedData.map);
		output.WriteLine("</entitiesMap>");
		
		output.WriteLine("<missionsData>");
		output.WriteLine(_serializedData.missions);
		output.WriteLine("</missionsData>");
		
		output.WriteLine("<timersData>");
		output.WriteLine(_serializedData.timers);
		output.WriteLine("</timersData>");
		
		output.Write("<fowData>");
		output.Write(_serializedData.fow);
		output.WriteLine("</fowData>");
		
		output.Write("</Data>");
		// Flush pushes the buffered text into the stream. The writer is not disposed, so the
		// caller's stream stays open for ToArray.
		output.Flush();
	}
	
	private void SaveToMemory()
	{
		UpdateDataForSave();
		UpdateSerializedData();
	}
	
	/// <summary>
	/// Any exception while building or writing the save is logged and reported as IOEXEPTION; on
	/// this path no other failure value is returned.
	/// </summary>
	public SaveResult Save()
	{	
		var result = SaveResult.SUCCESSFULLY;
		try
		{
			SaveToMemory();

			MemoryStream bufferStream = new MemoryStream();
			WriteSerializedData(bufferStream);
			byte[] buffer = bufferStream.ToArray();

			string savePath = Path.Combine(GameInfo.GetFilesPath(), App.saveFileName);
			string backupPath = Path.Combine(GameInfo.GetFilesPath(), App.saveFileName);

			lock(_lock) {
				StorageManager.WriteToLocation(backupPath, savePath, buffer);
			}

			// Reached only after the write has returned without an exception.
			Backup.DataChanged();
		}
		catch(Exception exeption)
		{
			Debug.Log(exeption.Message);
			result = SaveResult.IOEXEPTION;
		}
		return result;
	}
}
