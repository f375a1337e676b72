/*
 * Serializable set of four integer selections, all starting at zero.
 */
using UnityEngine;

[System.Serializable]
public class LoadOut
{
    public int character = 0,hat,wheel,kart;
}
