// Stand-in for Stan's Assets' FB_Result: the answer to a Facebook request; Error is null on success.
public class FB_Result
{
	public string Error { get; }

	public FB_Result(string error = null)
	{
		Error = error;
	}
}
