/*
 * Contract to write an object to a stream and read one back by type.
 */
using System.IO;

namespace Zenmetor.RuntimeDataProtection.Serialization
{
	public interface ISerializer
	{
		void Serialize(Stream stream, object obj);
		object Deserialize(Stream stream, System.Type type);
	}
}
