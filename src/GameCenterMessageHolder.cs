/// <summary>
/// A queued message for the platform's game service.
/// </summary>
public class GameCenterMessageHolder
{
    public string title;
    public string text;
}
