using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Keeps the game clock in hours (0 to 24, fractional), sets lighting from it each frame, and
/// raises the hourly events once per whole hour crossed.
/// </summary>
public class TimeManager : AManager<TimeManager>
{
    public int day;
    public float time;
    public int hour; //hour, between 0-23
    public string timeOfDay;

    public float timeScale;
    public float startTime;
    public int nextAttackDay;
    public int nextAttackHour;
    public int nextMigrantDay;
    public int nextMigrantHour;
    public Texture2D lightTexture;
    public Transform sunLight;
    public Transform moonLight;
    public Material terrainMaterial;
    private float moonShadow;
    private float sunShadow;

    // Use this for initialization
    void Start()
    {
        day = 1;
        timeOfDay = "Morning";
        // Game hours added per real second: 1 / 0.0064 = 156.25 seconds per game hour, so a full
        // day takes about 62.5 minutes.
        timeScale = .0064f;
        startTime = 8; //time to start the game at
        time = startTime;
        hour = (int)startTime;

        nextAttackDay = day;
        // Random.Range with ints excludes the maximum, so this adds 5 to 17 hours. From hour 8, 8
        // + 17 = 25 wraps to hour 1 of day 2.
        nextAttackHour = hour + UnityEngine.Random.Range(5, 18);
        while (nextAttackHour >= 24)
        {
            nextAttackHour -= 24;
            nextAttackDay++;
        }
        nextMigrantDay = day;
        // Adds 10 to 23 hours. For example, 8 + 20 = 28 wraps to hour 4 of the next day.
        nextMigrantHour = hour + UnityEngine.Random.Range(10, 24);
        while (nextMigrantHour >= 24)
        {
            nextMigrantHour -= 24;
            nextMigrantDay++;
        }

        AManager<GUIManager>.getInstance().UpdateTime(day, timeOfDay);
        // The inspector shadow strengths are kept as the full values that the dawn and dusk fades
        // scale down from.
        moonShadow = moonLight.light.shadowStrength;
        sunShadow = sunLight.light.shadowStrength;
    }

    // Update is called once per frame
    void Update()
    {

        if (!AManager<GUIManager>.getInstance().inStartMenu) //do not increment the time if the game is paused in the start menu
        {
            time += timeScale * Time.deltaTime;
        }
        
        // OnTheHour sets hour from time, so this fires once each time the clock passes the next
        // whole hour.
        if (time > hour + 1) //is hour should go back to 0 after the increment from 23 to 24:00, we just change the time to 0 to go over the day flag
        {
            OnTheHour();
        }

        // set the lighting and sky for the time of day
        sunLight.GetComponent<Light>().color = lightTexture.GetPixel((int)((time / 24f) * 256f), 2);
        moonLight.GetComponent<Light>().color = lightTexture.GetPixel((int)((time / 24f) * 256f), 2);
        RenderSettings.ambientLight = lightTexture.GetPixel((int)((time / 24f) * 256f), 1);
        RenderSettings.fogColor = lightTexture.GetPixel((int)((time / 24f) * 256f), 0);

        // set the sky to revolve around the player (we could just make this sky object a child of the player and save a lot of work)
        Transform sky = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().sky;
        Transform sunSprite = sky.FindChild("Sun/SunLight/SunBillboard");
        Transform moonSprite = sky.FindChild("Sun/MoonLight/MoonBillboard");

        // The skydome texture scrolls one full width per game day.
        sky.FindChild("skydome").renderer.material.SetTextureOffset("_MainTex", new Vector2((time / 24f), 0));
        // 15 degrees per hour (360 / 24). At time 6 the angle is 0 and at time 18 it is 180.
        sky.FindChild("Sun").transform.localEulerAngles = new Vector3(-90 + time * 15, 250, 0);

        // This controls the fade ins and fade outs
        if (hour == 5)
        {
            // count falls from 1 at 5:00 to 0 at 6:00, so the sun tint and sun shadow fade in
            // across hour 5.
            float count = (hour + 1) - time;
            sunSprite.renderer.material.SetColor("_TintColor", new Color(1 - count, 1 - count, 1 - count, 0.5f));
            moonLight.light.shadowStrength = 0;
            sunLight.light.shadowStrength = (1 - count) * sunShadow;

        }
        else if (hour == 19)
        {
            // count rises from 0 at 19:00 to 1 at 20:00.
            float count = time - 19;
            sunSprite.renderer.material.SetColor("_TintColor", new Color(1 - count, 1 - count, 1 - count, 0.5f));
            sunLight.light.shadowStrength = 0;
            moonLight.light.shadowStrength = (1 - count) * moonShadow;
        
        }
        else if (hour < 5 || hour > 19)
        {
            sunSprite.renderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0.5f));
            moonLight.light.enabled = true;
            sunLight.light.enabled = false;

            if (hour == 4)
            {
                // (5 - time) falls from 1 to 0 across hour 4.
                moonLight.light.shadowStrength = (5 - time) * moonShadow;
            }
            else if (hour == 20)
            {
                moonLight.light.shadowStrength = moonShadow;
            }
        }
        else
        {
            if (hour == 18)
            {
                // (19 - time) falls from 1 to 0 across hour 18, fading the sun shadow.
                sunLight.light.shadowStrength = (19 - time) * sunShadow;
            }
            else
            {
                sunLight.light.shadowStrength = sunShadow;
            }
            sunSprite.renderer.material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
            moonLight.light.enabled = false;
            sunLight.light.enabled = true;
        }

    }
    /// <summary>
    /// True for hours 6 through 18 inclusive.
    /// </summary>
    public bool isDayTime()
    {
        if (hour < 6 || hour > 18)
        {
            return false;
        }
        return true;
    }
    public void OnTheHour()
    {
        hour = Mathf.FloorToInt(time);
        if (hour >= 24)  // cannot rely on hour to change as hour changes after displaying the midnight hour or 24th hour
        {
            // The fraction past 24 is dropped, so the new day starts exactly at 0.
            time = 0;
            hour = 0;
            day++; // increment the day if we have passed to the next day
        }

        if (hour == 0 || hour == 1)
        {
            timeOfDay = "Midnight";
        }
        else if (hour == 2 || hour == 3)
        {
            timeOfDay = "Late Night";
        }
        else if (hour == 4 || hour == 5)
        {
            timeOfDay = "Dawn";
        }
        else if (hour == 6 || hour == 7)
        {
            timeOfDay = "Early Morning";
        }
        else if (hour == 8 || hour == 9)
        {
            timeOfDay = "Morning";
        }
        else if (hour == 10 || hour == 11)
        {
            timeOfDay = "Late Morning";
        }
        else if (hour == 12 || hour == 13)
        {
            timeOfDay = "Midday";
        }
        else if (hour == 14 || hour == 15)
        {
            timeOfDay = "Afternoon";
        }
        else if (hour == 16 || hour == 17)
        {
            timeOfDay = "Late Afternoon";
        }
        else if (hour == 18 || hour == 19)
        {
            timeOfDay = "Dusk";
        }
        else if (hour == 20 || hour == 21)
        {
            timeOfDay = "Evening";
        }
        else if (hour == 22 || hour == 23)
        {
            timeOfDay = "Night";
        }

        // If a scheduled day has already passed without firing, it moves to tomorrow and the
        // stored hour is kept.
        if (nextAttackDay < day)
        {
            nextAttackDay = day+1;
        }
        if (nextMigrantDay < day)
        {
            nextMigrantDay = day + 1;
        }
        // Called every hour with the new hour.
        AManager<UnitManager>.getInstance().FeedUnits(hour);
        AManager<GUIManager>.getInstance().UpdateTime(day, timeOfDay);
        if(hour == 8 || hour == 12 || hour == 16)
        {
            if(UnityEngine.Random.Range(0,2) == 1) //50% chance
            {
                AManager<UnitManager>.getInstance().SpawnMerchant(Vector3.zero);
            }
        }

        if(hour == 0 || hour == 6 || hour == 12 || hour == 18)
        {
            AManager<ResourceManager>.getInstance().CalculateFoodProduction();
            if(Time.timeSinceLevelLoad > 180) // dont save over your existing autosave while your loading, wait three minutes
            {
                AManager<WorldManager>.getInstance().SaveGame();
            }
        }

        // Hours 22, 23, 0, 1 and 2 each get a 1-in-10 roll.
        if (hour < 3 || hour > 21)
        {
            if (UnityEngine.Random.Range(0, 10) == 1) // We move the invasion check to here, so our enemies only attack during dark times
            {
                AManager<UnitManager>.getInstance().Invade(true); //generic invasion called before scheduled one to speed up when enemies attack for more interest
            }

        }

        // Hours 6 to 18 only, a 1-in-16 roll, and only while no enemies are present.
        if(hour < 19 && hour > 5 && UnityEngine.Random.Range(0, 16) == 1 && !AManager<UnitManager>.getInstance().CheckForEnemies()) //special desperate migrants
        {
            AManager<UnitManager>.getInstance().Migrate(Vector3.zero);
        }


        //schedule enemy attacks, 50% they can happen per day
        if (UnityEngine.Random.Range(0,2) == 1)
        {
            // larger factions get their scheduled attack brought forward
            if (AManager<UnitManager>.getInstance().LiveUnitCount() > 12 && UnityEngine.Random.Range(0,2)==1 && !(hour == nextAttackHour && day == nextAttackDay)) 
            {
                // Pulls the attack one hour earlier, wrapping to 23 of the previous day. The check
                // below catches it if that lands on the current hour.
                nextAttackHour -= 1;
                if (nextAttackHour == -1)
                {
                    nextAttackHour = 23;
                    nextAttackDay -= 1;
                }
                if (hour == nextAttackHour && day == nextAttackDay)
                {
                    PrepareInvasion();
                }

            }

            // high food production brings scheduled migrants forward
            // there is also a special check every hour for desperate migrations
            if (AManager<ResourceManager>.getInstance().foodProduction > 8 && !(hour == nextMigrantHour && day == nextMigrantDay))
            {
                nextMigrantHour -= 1;
                if (nextMigrantHour == -1)
                {
                    nextMigrantHour = 23;
                    nextMigrantDay -= 1;
                }
                if (hour == nextMigrantHour && day == nextMigrantDay)
                {
                    PrepareMigration();
                }
            }
            // This stacks with the check above, so food production over 16 pulls migrants two
            // hours earlier.
            if (AManager<ResourceManager>.getInstance().foodProduction > 16 && !(hour == nextMigrantHour && day == nextMigrantDay))
            {
                nextMigrantHour -= 1;
                if (nextMigrantHour == -1)
                {
                    nextMigrantHour = 23;
                    nextMigrantDay -= 1;
                }
                if (hour == nextMigrantHour && day == nextMigrantDay)
                {
                    PrepareMigration();
                }
            }
        }

        // A 1-in-6 roll each hour, capped at 20 wild animals. Each species rolls its own fraction
        // as a percent, e.g. animalBoar 0.3 passes when 0..99 is below 30.
        if (UnityEngine.Random.Range(0, 6) == 1 && AManager<UnitManager>.getInstance().wildFaunaUnits.Count < 20)
        { // new wild animals that live in the woods and have no owner
            if (UnityEngine.Random.Range(0, 100) < AManager<WorldManager>.getInstance().animalBoar * 100)
            {
                AManager<UnitManager>.getInstance().AddAnimal("boar", Vector3.zero, false);
            }
            if (UnityEngine.Random.Range(0, 100) < AManager<WorldManager>.getInstance().animalChicken * 100)
            {
                AManager<UnitManager>.getInstance().AddAnimal("chicken", Vector3.zero, false);
            }
            if (UnityEngine.Random.Range(0, 100) < AManager<WorldManager>.getInstance().animalSheep * 100)
            {
                AManager<UnitManager>.getInstance().AddAnimal("sheep", Vector3.zero, false);
            }
        }
        // gotta cover that scehdules migrations/enemy attacks at 100% on the hour
        if (hour == nextAttackHour && day == nextAttackDay)
        {
            PrepareInvasion();
        }
        if (hour == nextMigrantHour && day == nextMigrantDay)
        {
            PrepareMigration();
        }
    }
    /// <summary>
    /// Launches a scheduled invasion and picks the next one 2 to 17 hours after the current hour.
    /// </summary>
    public void PrepareInvasion()
    {

        AManager<UnitManager>.getInstance().Invade(false);
        //schedule again
        nextAttackHour = hour + UnityEngine.Random.Range(2, 18);
        // Days are added to the stored attack day, not to the current day.
        while (nextAttackHour >= 24)
        {
            nextAttackHour -= 24;
            nextAttackDay++;
        }
    }
    public void PrepareMigration()
    {
        AManager<UnitManager>.getInstance().Migrate(Vector3.zero);
        //schedule again
        nextMigrantHour = hour + UnityEngine.Random.Range(4, 10);
        while (nextMigrantHour >= 24)
        {
            nextMigrantHour -= 24;
            nextMigrantDay++;
        }
    }
    public string GetRealtimeDate()
    {
        // Uses the real system clock, not the game clock.
        return System.DateTime.Now.ToString("MMMM dd h:mm tt");
    }

    /// <summary>
    /// Must be run with StartCoroutine. It sets the global timeScale to 1 for one frame, then back
    /// to 0.
    /// </summary>
    public System.Collections.IEnumerator AdvanceOneFrame()
    { //lets one frame render before pausing again
        Time.timeScale = 1;
        yield return null;
        Time.timeScale = 0;
    }

    public string SaveGame(string gameFolder)
    {
        // Writes six '/'-terminated fields in the order LoadGame reads them, e.g.
        // "3/14.5/4/2/3/9/". Hour and timeOfDay are not stored.
        StreamWriter sr = new StreamWriter ("saves/" + gameFolder + "/ti.sav");
        try
        {
            string saveString = string.Empty;
            saveString += day + "/";
            saveString += time + "/";
            saveString += nextAttackDay + "/";
            saveString += nextAttackHour + "/";
            saveString += nextMigrantDay + "/";
            saveString += nextMigrantHour + "/";
            
            sr.WriteLine(saveString);

            sr.Flush();
            sr.Close();

            // An empty string means success. Otherwise the exception text is returned.
            return string.Empty;
        }
        catch (Exception e)
        {
            sr.Close();
            Debug.Log(e);
            return e.ToString();
        }
    }

    public void LoadGame(string gameFolder)
    {
        StreamReader sr = File.OpenText("saves/" + gameFolder + "/ti.sav");

        string fileData = sr.ReadLine();

        // The trailing '/' yields an empty seventh element, which is ignored.
        string[] fileDataArr = fileData.Split("/"[0]);

        day = int.Parse(fileDataArr[0]);
        time = float.Parse(fileDataArr[1]);
        nextAttackDay = int.Parse(fileDataArr[2]);
        nextAttackHour = int.Parse(fileDataArr[3]);
        nextMigrantDay = int.Parse(fileDataArr[4]);
        nextMigrantHour = int.Parse(fileDataArr[5]);
        // timeOfDay is the value already in memory; it is not read from the file.
        AManager<GUIManager>.getInstance().UpdateTime(day, timeOfDay);
        sr.Close();
    }

}
