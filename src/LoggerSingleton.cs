/// <summary>
/// The framework's Zenmetor.Diagnostics.LoggerSingleton as the game's classes without that using
/// (BootDevice, SocialHandler) name it.
/// </summary>
public abstract class LoggerSingleton<T> : Zenmetor.Diagnostics.LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
}
