/*
 * Unity component whose Start and Update callbacks have empty bodies.
 */
using DG.Tweening;
using UnityEngine;

public class ArenaUnavailablePanel : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
