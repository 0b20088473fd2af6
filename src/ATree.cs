/*
 * Holds per-tree data assigned elsewhere: coordinate, health, type, three materials, plus
 * chop-queue and fire flags. Its GUIwindow does nothing.
 */
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.API;

public class ATree : MonoBehaviour, IGUIWindow
{
    public Coordinate coordinate;
    public float health;
    public string type;
    public Material tTextures;
    public Material oTextures;
    public Material qTextures;
    public bool inChopQue;
    public bool onFire;

    public void GUIwindow()
    {
    }
}
