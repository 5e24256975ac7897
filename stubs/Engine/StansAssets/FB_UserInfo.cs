// Stand-in for Stan's Assets' FB_UserInfo: a Facebook user's id, names and e-mail.
public class FB_UserInfo
{
	public string Id { get; }
	public string FirstName { get; }
	public string LastName { get; }
	public string Email { get; }

	public FB_UserInfo(string id, string firstName, string lastName, string email = null)
	{
		Id = id;
		FirstName = firstName;
		LastName = lastName;
		Email = email;
	}
}
