using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Makes entities from their configurations and reads and writes the configuration files. An
/// entity class made from configurations declares its settings as a nested class named
/// Configuration derived from EntityConfiguration (Hero.Configuration, Token.Configuration, ...);
/// that pairing is what maps a configuration to its entity. Configuration lists are XML files
/// written by XmlSerializer as a List of EntityConfiguration (root ArrayOfEntityConfiguration,
/// each item with xsi:type naming its XmlType, like "Token.Configuration"), kept in
/// App.configsPath as &lt;name&gt;.xml: "map", "defaultCore", "&lt;sceneId&gt;_scene" and
/// "&lt;sceneId&gt;_encounters". The app configuration is App.Configuration written the same way,
/// in App.configsPath + "appConfiguration.xml".
/// </summary>
public static class Factory
{
	public const string APP_CONFIGURATION_NAME = "appConfiguration";

	private static Dictionary<Type, Type> _entityTypesByConfiguration;
	private static Type[] _types;
	private static XmlSerializer _configurationListSerializer;

	public static App.Configuration LoadAppConfiguration()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(App.Configuration), App.Configuration.GetTypesList().ToArray());
		byte[] bytes = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, APP_CONFIGURATION_NAME);
		using (MemoryStream stream = new MemoryStream(bytes))
		{
			return (App.Configuration)serializer.Deserialize(stream);
		}
	}

	/// <summary>
	/// Reads the configuration list of the given name from App.configsPath.
	/// </summary>
	public static void LoadEntityConfigurationList(out List<EntityConfiguration> list, string name)
	{
		byte[] bytes = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, name);
		using (MemoryStream stream = new MemoryStream(bytes))
		{
			list = (List<EntityConfiguration>)ConfigurationListSerializer().Deserialize(stream);
		}
	}

	/// <summary>
	/// Writes the configuration list to the file at the path, relative to the project folder like
	/// the editor's asset paths ("Assets/Configs/TextAssets/map.xml").
	/// </summary>
	public static void SaveEntityConfigurationList(List<EntityConfiguration> list, string path)
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		using (XmlWriter writer = XmlWriter.Create(path, settings))
		{
			ConfigurationListSerializer().Serialize(writer, list);
		}
	}

	/// <summary>
	/// Makes the entity of the configuration's class and configures it with the configuration.
	/// </summary>
	public static Entity CreateEntityByConfiguration(EntityConfiguration cfg)
	{
		Type entityType;
		if (!ConfigurationsDictionary().TryGetValue(cfg.GetType(), out entityType))
		{
			throw new Exception(string.Format("No entity class is made from {0}.", cfg.GetType().FullName));
		}
		Entity entity = (Entity)Activator.CreateInstance(entityType);
		entity.Configure(cfg);
		return entity;
	}

	/// <summary>
	/// The entity class of every configuration class.
	/// </summary>
	public static Dictionary<Type, Type> ConfigurationsDictionary()
	{
		if (_entityTypesByConfiguration == null)
		{
			Dictionary<Type, Type> result = new Dictionary<Type, Type>();
			foreach (Type type in typeof(Entity).Assembly.GetTypes())
			{
				if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(Entity).IsAssignableFrom(type)
				    || typeof(EntityConfiguration).IsAssignableFrom(type))
				{
					continue;
				}
				Type cfgType = type.GetNestedType("Configuration", BindingFlags.Public);
				if (cfgType != null && typeof(EntityConfiguration).IsAssignableFrom(cfgType))
				{
					result[cfgType] = type;
				}
			}
			_entityTypesByConfiguration = result;
		}
		return _entityTypesByConfiguration;
	}

	/// <summary>
	/// The classes that saves and configuration lists hold besides Entity itself: every
	/// configuration class and every entity class made from one. Given to XmlSerializer as extra
	/// types.
	/// </summary>
	public static Type[] Types()
	{
		if (_types == null)
		{
			List<Type> types = new List<Type>();
			foreach (KeyValuePair<Type, Type> pair in ConfigurationsDictionary())
			{
				types.Add(pair.Key);
				if (!types.Contains(pair.Value))
				{
					types.Add(pair.Value);
				}
			}
			_types = types.ToArray();
		}
		return _types;
	}

	private static XmlSerializer ConfigurationListSerializer()
	{
		if (_configurationListSerializer == null)
		{
			_configurationListSerializer = new XmlSerializer(typeof(List<EntityConfiguration>), Types());
		}
		return _configurationListSerializer;
	}
}
