/*
 * Chooses which fence mesh to show based on which neighbours have fences. SetProperRotation maps
 * the four flags onto the child objects FENCE01, FENCE03 and FENCE04 plus a y angle, then writes
 * that angle to the transform; ShowFence simply calls it.
 */
using UnityEngine;

public class Fence : MonoBehaviour {

    public Vector3 chunkPos;
    public Vector3 blockPos;

    public int rotation;

    public bool fenceNorth;
    public bool fenceSouth;
    public bool fenceEast;
    public bool fenceWest;
    
    /// <summary>
    /// Cases run from most to fewest neighbours, since a three-way match would also pass a corner
    /// test further down. In the four-way, east–west-only and isolated cases rotation keeps its
    /// previous value.
    /// </summary>
    public void SetProperRotation()
    {
        if (fenceNorth && fenceSouth && fenceEast && fenceWest)
        {
            ShowFence4();
        }
        else if (fenceNorth && fenceSouth && fenceEast) //rotation = 90
        {
            ShowFence3(90);
            ShowFence1();
        }
        else if (fenceNorth && fenceSouth && fenceWest) //rotation = 270
        {
            ShowFence3(270);
            ShowFence1();
        }
        else if (fenceWest && fenceEast && fenceNorth) //rotation = 0
        {
            ShowFence3(0);
            ShowFence1();
        }
        else if (fenceWest && fenceEast && fenceSouth) //rotation = 180
        {
            ShowFence3(180);
            ShowFence1();
        }
        else if (fenceNorth && fenceEast)
        {
            ShowFence3(0);
        }
        else if (fenceNorth && fenceWest)
        {
            ShowFence3(270);
        }
        else if (fenceSouth && fenceEast)
        {
            ShowFence3(90);
        }
        else if (fenceSouth && fenceWest)
        {
            ShowFence3(180);
        }
        else if (fenceSouth || fenceNorth)
        {
            ShowFence1();
            rotation = 90;
        }
        else
        {
            ShowFence1();
        }

        Vector3 rot = transform.eulerAngles;
        rot.y = rotation;
        transform.eulerAngles = rot;
    }

    public void ShowFence1()
    {
        Renderer[] r = transform.Find("FENCE01").GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in r)
        {
            rend.enabled = true;
        }
    }

    /// <summary>
    /// Hides every child renderer first, while ShowFence1 and ShowFence4 only enable theirs, so the
    /// T-junction branches show FENCE03 and FENCE01 together.
    /// </summary>
    public void ShowFence3(int angle)
    {
        rotation = angle;
        Renderer[] r = GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in r)
        {
            rend.enabled = false;
        }
        r = transform.Find("FENCE03").GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in r)
        {
            rend.enabled = true;
        }
    }

    public void ShowFence4()
    {
        Renderer[] r = transform.Find("FENCE04").GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in r)
        {
            rend.enabled = true;
        }
    }

    public void ShowFence()
    {
        SetProperRotation();
    }
}
