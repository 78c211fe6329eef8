/*
 * Contract for objects that receive the new locale string when it changes.
 */
namespace Zenmetor.Localization
{
    public interface ILocaleListener
    {
        void HandleLocaleChanged(string locale);
    }
}
