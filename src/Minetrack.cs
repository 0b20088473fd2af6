using UnityEngine;

/// <summary>
/// Shows the track piece that matches which horizontal neighbours are also track, and turns the
/// object to suit. The model has a straight piece (child TRACK01) and a curved piece (TRACK02).
/// </summary>
public class Minetrack : MonoBehaviour {

    public Vector3 chunkPos;
    public Vector3 blockPos;

    public int rotation;

    public bool trackNorth;
    public bool trackEast;
    public bool trackSouth;
    public bool trackWest;

    /// <summary>
    /// Two neighbours at a right angle give a curve; otherwise the straight piece runs north to
    /// south when there is a north or south neighbour, and east to west when not.
    /// </summary>
    public void SetProperRotation()
    {
        if (trackNorth && trackEast && !trackSouth && !trackWest)
        {
            ShowTrack2(0);
        }
        else if (trackNorth && trackWest && !trackSouth && !trackEast)
        {
            ShowTrack2(270);
        }
        else if (trackSouth && trackEast && !trackNorth && !trackWest)
        {
            ShowTrack2(90);
        }
        else if (trackSouth && trackWest && !trackNorth && !trackEast)
        {
            ShowTrack2(180);
        }
        else if (trackNorth || trackSouth)
        {
            ShowTrack1(90);
        }
        else
        {
            ShowTrack1(0);
        }

        Vector3 rot = transform.eulerAngles;
        rot.y = rotation;
        transform.eulerAngles = rot;
    }

    public void ShowTrack1(int angle)
    {
        rotation = angle;
        ShowPiece("TRACK01", "TRACK02");
    }

    public void ShowTrack2(int angle)
    {
        rotation = angle;
        ShowPiece("TRACK02", "TRACK01");
    }

    private void ShowPiece(string shown, string hidden)
    {
        foreach (Renderer rend in transform.Find(hidden).GetComponentsInChildren<Renderer>())
        {
            rend.enabled = false;
        }
        foreach (Renderer rend in transform.Find(shown).GetComponentsInChildren<Renderer>())
        {
            rend.enabled = true;
        }
    }

    public void ShowTrack()
    {
        SetProperRotation();
    }
}
