// Stand-in for the NativeShare device plug-in, used by the game as a component: there is no share
// sheet, so it prints what it would do.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void Share()
    {
        Console.WriteLine("[NativeShare] share sheet opened from " + gameObject.name);
    }
}
