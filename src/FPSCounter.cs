using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    /// <summary>
    /// Seconds between refreshes of FPSText.
    /// </summary>
    public float updateInterval = 0.5F;
     
    private float accum    = 0;  
    private int frames     = 0;  
    private float timeleft = 0;  
     
    public string FPSText = string.Empty;
     
    private void Start()
    {
        timeleft = updateInterval;  
    }
     
    private void Update()
    {
        timeleft -= Time.deltaTime;
        // This sums instantaneous frame rates scaled by timeScale, so FPSText is their mean over
        // the interval rather than frames divided by elapsed time. A deltaTime of zero would add
        // infinity.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
         
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            FPSText = "" + (accum/frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
