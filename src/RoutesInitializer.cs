/*
 * On Awake, registers every Route beneath this object, including inactive ones, through
 * InitAndRegister.
 */
using UnityEngine;

public class RoutesInitializer : MonoBehaviour
{
    private void Awake()
    {
        var routes = GetComponentsInChildren<Route>(true);
        foreach (var route in routes)
        {
            route.InitAndRegister();
        }
    }
}
