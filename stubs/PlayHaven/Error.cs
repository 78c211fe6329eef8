// Stand-in for the PlayHaven SDK: the error a content request reports.
namespace PlayHaven
{
	public class Error
	{
		public int code;
		public string description;

		public Error(int code, string description)
		{
			this.code = code;
			this.description = description;
		}
	}
}
