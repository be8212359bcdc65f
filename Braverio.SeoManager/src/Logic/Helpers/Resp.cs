/*
 * Result of a Google call: raw body, error message, success, 401 flag.
 */
namespace Braverio.SeoManager.Logic.Helpers
{
	public class Resp
	{
		public string Response
		{
			get;
			set;
		}
		public string Error
		{
			get;
			set;
		}
		public bool Success
		{
			get;
			set;
		}
		public bool Unauthorized
		{
			get;
			set;
		}
	}
}
