/*
 * Contract for an object whose Load call produces an AssetGroup.
 */
namespace Zenmetor.AssetMapping
{
	public interface IAssetGroupLoader
	{
		AssetGroup Load();
	}
}
