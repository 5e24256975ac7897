/// <summary>
/// Route argument naming the route to return to when the panel is done.
/// </summary>
public class GoBackTo
{
    public string routeName;

    public GoBackTo(string inRouteName)
    {
        routeName = inRouteName;
    }
}
