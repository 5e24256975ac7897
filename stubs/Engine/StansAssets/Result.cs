// Stand-in for Stan's Assets' SA.Common.Models.Result: whether a platform request succeeded.
namespace SA.Common.Models
{
	public class Result
	{
		public bool IsSucceeded { get; }

		public Result(bool isSucceeded)
		{
			IsSucceeded = isSucceeded;
		}
	}
}
