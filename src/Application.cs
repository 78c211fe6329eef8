/*
 * Gives the rest of the game a static Application facade that forwards almost every member to
 * UnityEngine.Application. The exception is storage: persistentDataPath comes from
 * AJavaTools.GameInfo.GetFilesPath() instead of Unity, and temporaryCachePath returns that same
 * directory. Classes in the global namespace, such as Loader, resolve Application to this class
 * rather than to UnityEngine.Application.
 */
using UnityEngine;


public class Application
{
    
    /// <summary>
    /// Read on every access, with no caching, from AJavaTools rather than from
    /// UnityEngine.Application.persistentDataPath.
    /// </summary>
    public static string persistentDataPath
    {
        get { return AJavaTools.GameInfo.GetFilesPath(); }
    }
    
    /// <summary>
    /// Returns the persistent files directory, so cache and persistent data share one location.
    /// </summary>
    public static string temporaryCachePath
    {
        get { return persistentDataPath; }
    }
    
    public static string streamingAssetsPath
    {
        get { return UnityEngine.Application.streamingAssetsPath; }
    }
    
    public static string dataPath
    {
        get { return UnityEngine.Application.dataPath; }
    }
    
    public static SystemLanguage systemLanguage
    {
        get { return UnityEngine.Application.systemLanguage; }
    }
    
    public static RuntimePlatform platform
    {
        get { return UnityEngine.Application.platform; }
    }
    
    public static bool isEditor
    {
        get { return UnityEngine.Application.isEditor; }
    }
    
    public static bool isPlaying
    {
        get { return UnityEngine.Application.isPlaying; }
    }
    
    public static NetworkReachability internetReachability
    {
        get { return UnityEngine.Application.internetReachability; }
    }
    
    public static string unityVersion
    {
        get { return UnityEngine.Application.unityVersion; }
    }
    
    public static string loadedLevelName 
    {
        get { return UnityEngine.Application.loadedLevelName; }
    }
    
    /// <summary>
    /// Both the getter and the setter pass straight through, so a value set here is the engine's
    /// own frame-rate target.
    /// </summary>
    public static int targetFrameRate
    {
        get { return UnityEngine.Application.targetFrameRate; }
        set { UnityEngine.Application.targetFrameRate = value; }
    }
	
	public static void LoadLevel(string name)
    {
        UnityEngine.Application.LoadLevel(name);
    }
    
    public static void LoadLevel(int index)
    {
        UnityEngine.Application.LoadLevel(index);
    }
    
    public static void LoadLevelAdditive(string name)
    {
        UnityEngine.Application.LoadLevelAdditive(name);
    } 
    
    public static void LoadLevelAdditive(int index)
    {
        UnityEngine.Application.LoadLevelAdditive(index);
    }
    
    /// <summary>
    /// Loader starts its scene load through this method and polls the returned operation's isDone
    /// and progress every update.
    /// </summary>
    public static AsyncOperation LoadLevelAsync(string name)
    {
        return UnityEngine.Application.LoadLevelAsync(name);
    }
    
    public static AsyncOperation LoadLevelAdditiveAsync(string name)
    {
        return UnityEngine.Application.LoadLevelAdditiveAsync(name);
    }

    public static void OpenURL(string url)
    {
        UnityEngine.Application.OpenURL(url);
    }

    public static void Quit()
    {
        UnityEngine.Application.Quit();
    }
    
    /// <summary>
    /// The default superSize of 0 is forwarded unchanged to Unity.
    /// </summary>
    public static void CaptureScreenshot(string filename, int superSize = 0)
    {
        UnityEngine.Application.CaptureScreenshot(filename, superSize);
    }

    /// <summary>
    /// Registers the handler directly with Unity, so it is registered the same way as a direct
    /// UnityEngine.Application call.
    /// </summary>
    public static void RegisterLogCallback(UnityEngine.Application.LogCallback handler) {
        UnityEngine.Application.RegisterLogCallback(handler);
    }
}
