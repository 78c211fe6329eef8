/*
 * Shows achievements in a window for one achievement context. Start subscribes to the social
 * handler's completion event. Release unsubscribes and destroys any window that was created.
 */
using System.Collections.Generic;

public abstract class AchievementsWindowController : GameProcess
{
	private AchievementWindow _window;

	private AchievementContext _context;

	private App _app;

	public AchievementsWindowController(App app, AchievementContext context)
		: base()
	{
		_context = context;
		_app = app;
	}

	/// <summary>
	/// Creates the window on first use only, so Release has something to destroy only if this was
	/// called.
	/// </summary>
	private AchievementWindow GetMainWindow()
	{
		if (_window == null)
		{
			_window = AchievementWindow.Create(_app);
		}
		return _window;
	}

	public override void Start()
	{
		base.Start();
		List<AchievementGCData> completedAchievementsForContext = _app.socialHandler.GetCompletedAchievementsForContext(_context);
		_app.socialHandler.events.OnAchievementCompleted += OnAchievementCompleted;
	}

	private void OnAchievementCompleted(AchievementGCData data)
	{
	}

	protected override void Release()
	{
		base.Release();
		// Removing the handler here keeps the social handler's event from holding this controller
		// after release.
		_app.socialHandler.events.OnAchievementCompleted -= OnAchievementCompleted;
		if (_window != null)
		{
			_window.Destroy();
			_window = null;
		}
	}
}
