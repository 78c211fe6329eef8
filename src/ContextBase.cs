/// <summary>
/// Base class for app contexts: StartUp marks a context as started, and Shutdown stops the app's
/// music, clears that flag and returns null. Subclasses supply Initialize and Name, and the mission
/// manager comes from the app's core context.
/// </summary>
public abstract class ContextStartUpProfile {
    protected ContextStartUpProfile()
    {
        
    }
}

public abstract class Context {
    public readonly App         app;

    public Context(App app) {
        this.app = app;
    }

    protected bool _started = false;
    public bool started { get { return _started; } }
    public virtual void StartUp(object profile)
    {
        _started = true;
    }
    
    public virtual object Shutdown()
    {
        // Overrides should call this base so that the music stops and started becomes false.
        app.soundManager.StopMusic();
        _started = false;
        return null;
    }

    public abstract void Initialize();
    public abstract string Name();

    public MissionManager missionManager { get { return app.coreCtx.missionManager; } private set{} }

    public virtual UnityEngine.Camera mainCamera { get; private set; }
}
