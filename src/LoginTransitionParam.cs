/// <summary>
/// Sent with the transition fade events around a legacy sign-in; start is true when it begins.
/// </summary>
public class LoginTransitionParam
{
    public bool start;

    public LoginTransitionParam(bool inStart)
    {
        start = inStart;
    }
}
