/*
 * Runs the game-level flow: it sizes the world from the chosen map size, then either generates a
 * new map or loads a save folder through the other managers. For a new map it seeds animals, the
 * starting camp, units and materials. It also saves every manager's data with backups, handles the
 * pause, grid and screenshot keys, and takes screenshots. All managers are reached through
 * AManager singletons. StartGame must set worldSize before CreateWorldChunks copies sizes into
 * ChunkManager. Save and load both switch CurrentCulture to invariant while numbers are written or
 * read, and restore it afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Timber_and_Stone;
using Timber_and_Stone.Event;

public class WorldManager : AManager<WorldManager>
{
    /// <summary>
    /// World size counted in chunks; StartGame sets all three from mapSize, and Y is always 48 for
    /// the known sizes.
    /// </summary>
    public int worldSizeX;
    public int worldSizeZ;
    public int worldSizeY;
    /// <summary>
    /// Chunk size counted in voxels; multiplied by worldSize and voxelSize to get world extents in
    /// units.
    /// </summary>
    public int chunkSizeX;
    public int chunkSizeZ;
    public int chunkSizeY;
    public float voxelSize;
    /// <summary>
    /// Not read by the code shown here.
    /// </summary>
    public Transform newChunkObj;

    /// <summary>
    /// Camera or player controller; it is moved, rotated, given control and told the world edge.
    /// </summary>
    public Transform controllerObj;
    public Transform waterChunk;
    public Transform pickBox;
    /// <summary>
    /// Scaled flat and placed just below the lowest layer in StartGame.
    /// </summary>
    public Transform bedRock;
    public Transform campfireObj;
    public Transform goblinFireObj;

    public float mineralCopper;
    public float mineralTin;
    public float mineralIron;
    public float mineralCoal;

    public float animalSheep;
    public float animalBoar;
    public float animalChicken;

    /// <summary>
    /// silverChance is rolled each StartGame to 1 or 2, because Random.Range with ints excludes the
    /// max.
    /// </summary>
    public int silverChance;
    public int goldChance;

    /// <summary>
    /// Height of the top layer; CreateNewWorldUnits casts its downward picks from here. With
    /// worldSizeY 48 it is 48 * 0.1 - 0.1 = 4.7.
    /// </summary>
    public float topHeight;

    public Vector3 pickArray;

    /// <summary>
    /// Names the save folder under saves/ and the screenshot files, and keys this settlement's
    /// record in saves.sav.
    /// </summary>
    public string settlementName;
    public string mapSize;
    public bool paused;

    /// <summary>
    /// Scratch lists filled in SaveGame with the other settlements' saves.sav records. They are
    /// cleared at the end so the next save starts empty.
    /// </summary>
    public List<string> loadSettlementNames;
    public List<string> loadDayCounters;
    public List<string> loadUnitCounters;
    public List<string> loadWorldSizes;
    public List<string> loadLastPlays;
    /// <summary>
    /// Record count read from the first line of saves.sav.
    /// </summary>
    public int numberOfLoadGames;

    public float mountains;
    public float trees;
    public bool river;
    public bool coast;

    void Start()
    {
        // Set before anything else, so StartGame and CreateWorldChunks can use it.
        voxelSize = 0.2f;
        // Options are loaded after a 0.75 s wait rather than at once.
        StartCoroutine( LoadConfig(0.75f) );

        // Each new GameObject gets the given component added, so those components come to life
        // when this manager starts.
        new GameObject("UnityThreading", typeof(Timber_and_Stone.Utility.UnityThreading));
		new GameObject("Plugin Manager", typeof(PluginManager));
    }

    IEnumerator LoadConfig(float delay)
    {
        yield return new WaitForSeconds(delay);
        AManager<Options>.getInstance().LoadConfig();
    }

    public void takeScreenshot(bool forceDay)
    {
        StartCoroutine( _takeScreenshot(forceDay) );
    }

    /// <summary>
    /// Pauses, forces noon if asked, waits a frame so the forced sky is drawn, and captures. It
    /// then waits another frame and restores the saved time and timeScale. The file name is
    /// settlementName_yyyy-MM-dd_HH-mm-ss.png, since argument 2 (the name) comes before argument 1
    /// (the timestamp).
    /// </summary>
    System.Collections.IEnumerator _takeScreenshot(bool forceDay)
    {
        var timeScale = Time.timeScale;
        // Saved so the day cycle can be put back after the capture.
        var currentTime = AManager<TimeManager>.getInstance().time;
        Time.timeScale = 0;   // Force a pause

        // This is here to capture the frame while the sun is high in the sky.
        if (forceDay)
        {
            AManager<TimeManager>.getInstance().time = 12f;
            AManager<TimeManager>.getInstance().hour = 12;
        }

        // One frame passes so the changed time of day is rendered before capture.
        yield return 0;

        // One folder above Application.dataPath, created on first use.
        var folder = string.Format("{0}/../screenshots", Application.dataPath);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        var screenshotName = string.Format("{0}/{2}_{1}.png",
            folder,
            System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"),
            settlementName);

        Application.CaptureScreenshot(screenshotName);

        yield return 0;  // Make sure the screenshot is captured before continue.

        AManager<GUIManager>.getInstance().AddTextLine("Screenshot: " + screenshotName);
        AManager<TimeManager>.getInstance().time = currentTime;
        // The hour is rebuilt from the saved time by flooring, e.g. 14.7 gives hour 14.
        AManager<TimeManager>.getInstance().hour = (int)Mathf.Floor(currentTime);
        Time.timeScale = timeScale;   // Restore timescale.
    }


    void Update()
    {
        // Toggles between paused and full speed; resuming always sets timeScale to 1, not to any
        // earlier scale.
        if (AManager<Options>.getInstance().GetPauseKey())
        {
            if (Time.timeScale != 0)
            {
                AManager<GUIManager>.getInstance().AddTextLine("Game paused.");
                Time.timeScale = 0;
            }
            else
            {
                AManager<GUIManager>.getInstance().AddTextLine("Game resumed.");
                Time.timeScale = 1;
            }
        }

        if (AManager<Options>.getInstance().GetGridToggleKey())
        {
            AManager<Options>.getInstance().ToggleGrid();
        }

        // F6 captures at forced noon; holding either Alt key keeps the current sky, night
        // included.
        if (Input.GetKeyDown (KeyCode.F6))
        {
            var forceDay = true;

            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.AltGr))
            {
                forceDay = false;  // Allow dynamic sky + night
            }

            takeScreenshot (forceDay);
        }
    }

    /// <summary>
    /// An empty gameFolder starts a new map; any other value loads that save folder. A mapSize
    /// other than the three known strings leaves worldSize at its previous values.
    /// </summary>
    public void StartGame(string gameFolder)
    {
        if (mapSize == "Small")
        {
            worldSizeX = 8;
            worldSizeZ = 8;
            worldSizeY = 48;
        }
        else if (mapSize == "Medium")
        {
            worldSizeX = 12;
            worldSizeZ = 12;
            worldSizeY = 48;
        }
        else if (mapSize == "Large")
        {
            worldSizeX = 16;
            worldSizeZ = 16;
            worldSizeY = 48;
        }

        // pickbox
        pickBox.localScale = new Vector3(chunkSizeX * worldSizeX * voxelSize - voxelSize, chunkSizeY * worldSizeY * voxelSize - voxelSize, chunkSizeZ * worldSizeZ * voxelSize - voxelSize);

        // bedrock
        bedRock.localScale = new Vector3(chunkSizeX * worldSizeX * voxelSize - voxelSize, 0, chunkSizeZ * worldSizeZ * voxelSize - voxelSize) * 0.1f;
        // worldSizeY 48 puts bedrock at y = -4.8 - 0.1 = -4.9.
        bedRock.position = new Vector3(0, worldSizeY * -0.1f - 0.1f, 0);

        topHeight = worldSizeY * 0.1f - 0.1f;

        // The load path needs chunks before the other managers. DesignManager.Init runs before its
        // LoadGame, and OnTheHour runs after the time is restored.
        if (gameFolder == string.Empty) {
            CreateNewWorld();
        } else {
            controllerObj.GetComponent<ControlPlayer>().MoveToPosition(new Vector3(203, -218, 158));
            // The save's numbers are read in the culture SaveGame wrote them in.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Restored after UnitManager has loaded, so only the load calls run under the
            // invariant culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CreateWorldChunks(gameFolder);
            AManager<ResourceManager>.getInstance().LoadGame(gameFolder);
            AManager<TerrainObjectManager>.getInstance().LoadGame(gameFolder);

            AManager<DesignManager>.getInstance().Init();
            AManager<DesignManager>.getInstance().LoadGame(gameFolder);

            AManager<CraftingManager>.getInstance().LoadGame(gameFolder);

            AManager<TimeManager>.getInstance().LoadGame(gameFolder);
            AManager<TimeManager>.getInstance().OnTheHour();
            AManager<UnitManager>.getInstance().LoadGame(gameFolder);
            CultureInfo.CurrentCulture = culture;
        }

        // Rolled anew on every start or load, giving 1 or 2.
        silverChance = Random.Range( 1, 3 );
        goldChance = 1;

        // Give the player control
        controllerObj.GetComponent<ControlPlayer>().canControl = true;

        // Starts with all layers shown, up to the top Z level.
        AManager<ChunkManager>.getInstance().shownZLevel = worldSizeY;

        // Runs on both paths, so a loaded game has Init called a second time after its LoadGame.
        AManager<DesignManager>.getInstance().Init();

        if (gameFolder != string.Empty) // Running slightly after the first to let new chunks be centered.
        {
            StartCoroutine( LoadCamera(0.01f) );
        }

    }

    /// <summary>
    /// Runs only on the load path. It marks the GUI as in game and clears the loading text. If any
    /// units are alive it jumps to a random player unit; otherwise it moves the camera near the
    /// origin.
    /// </summary>
    IEnumerator LoadCamera(float delay)
    {
        yield return new WaitForSeconds(delay);
        AManager<GUIManager>.getInstance().inGame = true;
        AManager<GUIManager>.getInstance().loadingObj.GetComponent<GUIText>().text = string.Empty;
        if ( AManager<UnitManager>.getInstance().LiveUnitCount() > 0 )
        {
            // Random.Range(0, Count) picks an index from 0 to Count - 1.
            AManager<UnitManager>.getInstance().lastKeyedIndex = Random.Range( 0, AManager<UnitManager>.getInstance().playerUnits.Count );
            AManager<UnitManager>.getInstance().UnitTab( false );
        }
        else
        {
            controllerObj.GetComponent<ControlPlayer>().MoveToPosition(new Vector3(0, 1, 0));
        }
    }

    /// <summary>
    /// Generates the noise map from the current slider values, then builds fresh chunk data; the
    /// empty string selects CreateChunkData.
    /// </summary>
    public void CreateNewWorld()
    {
        GetComponent<Noise>().NewMap(mountains, trees, river, coast);
        CreateWorldChunks( string.Empty );
    }

    /// <summary>
    /// Loops animalCount + 1 times because of &lt;=, so 21 to 30 rounds from Range(20, 30). Each
    /// round rolls each species on its own, so a round can add zero to three animals.
    /// </summary>
    public void NewWorldStuff ( Vector3 startPosition )
    {
        var animalCount = Random.Range( 20, 30 );
        for ( var i = 0; i <= animalCount; i++ )
        {
            // Range(0,100) gives 0..99, so an animalBoar of 0.25 passes on values 0..24, a 25%
            // chance.
            if ( Random.Range(0,100) < animalBoar * 100 )
            {
                AManager<UnitManager>.getInstance().AddAnimal( "boar" );
            }
            if ( Random.Range(0,100) < animalChicken * 100 )
            {
                AManager<UnitManager>.getInstance().AddAnimal( "chicken" );
            }
            if ( Random.Range(0,100) < animalSheep * 100 )
            {
                AManager<UnitManager>.getInstance().AddAnimal( "sheep" );
            }
        }

        // Animals are added before the settlers and the starting materials.
        CreateNewWorldUnits( startPosition );
        CreateStartMats();
    }

    /// <summary>
    /// Places 9 things around startPosition: the campfire first, then 8 settlers with 8 distinct
    /// job types out of 13. A spot is taken only when the block under it reads strictly between 0
    /// and 60 and the offset has not been used yet. Otherwise the loop retries without counting.
    /// </summary>
    public void CreateNewWorldUnits( Vector3 startPosition )
    {
        Vector3 start = new Vector3( startPosition.x, 0, startPosition.z );
        Vector3 randPos = Vector3.zero;
        List<int> unitTypes = new List<int>();
        List<Vector3> places = new List<Vector3>();
        int whatUnit = 0;
        while ( whatUnit < 9 )
        {
            // Offsets are -5..5 voxels on X and Z, so each lies within ±1.0 unit of the start.
            randPos = new Vector3( Random.Range( -5, 6 ) * 0.2f, 0, Random.Range( -5, 6 ) * 0.2f );

            // Casts down from topHeight at the offset point; the two pick values then feed both
            // the block lookup and GetWorldPosition.
            var pickNow = AManager<ChunkManager>.getInstance().Pick( new Vector3( start.x + randPos.x, topHeight, start.z + randPos.z ), Vector3.down );
            var area = AManager<ChunkManager>.getInstance().GetBlockAtPosition( pickNow[0], pickNow[1], Vector3.zero, true );
            Debug.Log(area);

            // Comparing randPos, not the world point, keeps two settlers from sharing an offset.
            if ( area < 60 && area > 0 && !(places.Contains( randPos )))
            {
                places.Add( randPos );
            }
            else
            {
                // whatUnit is not increased here, so a rejected spot is simply rolled again.
                continue;
            }

            if (whatUnit == 0)
            {
                // Lifted 0.1 above the picked block's world position. The structure is then
                // initialised, registered in builtStructures and given its position before its
                // blocks are changed.
                campfireObj = Instantiate( AManager<ResourceManager>.getInstance().buildObjects[7], AManager<ChunkManager>.getInstance().GetWorldPosition( pickNow[0], pickNow[1] ) + new Vector3( 0, 0.1f, 0 ), Quaternion.identity ) as Transform;
                campfireObj.GetComponent<BuildStructure>().Init( false );
                AManager<CraftingManager>.getInstance().builtStructures.Add( campfireObj.GetComponent<BuildStructure>() );
                campfireObj.GetComponent<BuildStructure>().GetPosition(); // Pass structure position to build tasks.
                campfireObj.GetComponent<BuildStructure>().AddBlocks( -98 ); // Remove the traed blockArray under the buildObject
            }
            else
            {
                // Pick a unit type that is not used yet.
                int unitTypeNow;
                // Rerolls 1..13 until it gets a type not in unitTypes; at most 8 types are ever
                // taken, so a free one remains.
                while (true)
                {
                    var ok = true;
                    unitTypeNow = Random.Range(1,14);
                    for ( var i = 0; i < unitTypes.Count; i++ )
                    {
                        if ( unitTypeNow == unitTypes [i] )
                        {
                            ok = false;
                        }
                    }

                    if ( ok )
                    {
                        break;
                    }
                }

                unitTypes.Add( unitTypeNow );

                Transform unit = null;

                if ( unitTypeNow == 1 )
                {
                    // The last argument is true one time in three, for values 0..2 equal to 1.
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "builder", start + randPos, true, false, Random.Range( 0, 3) == 1 );
                }
                else if ( unitTypeNow == 2 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "miner", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 3 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "wood chopper", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 4 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "farmer", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 5 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "forager", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 6 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "archer", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 7 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "blacksmith", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 8 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "infantry", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 9 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "carpenter", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 10 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "stone mason", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 11 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "tailor", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 12 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "herder", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
                else if ( unitTypeNow == 13 )
                {
                    unit = AManager<UnitManager>.getInstance().AddHumanUnit( "trader", start + randPos, true, false, Random.Range( 0, 3) == 1);
                }
            }
            // Counts only accepted spots, so the loop ends after exactly 9 placements.
            whatUnit++;
        }

        // Moves to the start with Y set to 0, not to the settler spots.
        controllerObj.GetComponent<ControlPlayer>().MoveToPosition(start);

        Vector3 newRot = controllerObj.eulerAngles;
        // Facing is a random whole number from 130 to 209 degrees.
        newRot.y = Random.Range( 130, 210 );
        controllerObj.eulerAngles = newRot;
    }

    /// <summary>
    /// Grants randomized amounts of fixed material ids through ResourceManager.AddResource. All int
    /// Random.Range calls exclude their max.
    /// </summary>
    public void CreateStartMats()
    {
        var mgr = AManager<ResourceManager>.getInstance();

        mgr.AddResource( 3, Random.Range ( 26, 44 ) );
        // Records the amount of material 3 right after it is granted.
        mgr.lastFood = AManager<ResourceManager>.getInstance().materials[3];

        mgr.AddResource( 1, Random.Range( 3, 7 ) );
        mgr.AddResource( 40, Random.Range( 8, 15 ) );

        // The product of 0..2 and 0..3 gives 0 to 6, with 0 the most likely result.
        mgr.AddResource( 2, Random.Range( 0, 3 ) * Random.Range( 0, 4 ) );
        mgr.AddResource( 6, Random.Range( 0, 3 ) );
        mgr.AddResource( 87, Random.Range( 8, 17 ) );
        mgr.AddResource( 65, Random.Range( 1, 3 ) );

        // Some random starting tools
        mgr.AddResource( Random.Range ( 61, 64 ), 1 );
        mgr.AddResource( Random.Range ( 61, 64 ), 1 );
        mgr.AddResource( Random.Range ( 68, 79 ), 1 );
        mgr.AddResource( Random.Range ( 68, 79 ), 1 );
        mgr.AddResource( Random.Range ( 68, 79 ), 1 );
        mgr.AddResource( Random.Range ( 80, 87 ), 1 );
        mgr.AddResource( 102, 1 ); // Clothes
        // Range(102,104) picks 102 or 103, and the count roll of 0..1 may add none.
        mgr.AddResource( Random.Range ( 102, 104 ), Random.Range ( 0, 2 ) );
        mgr.AddResource( Random.Range ( 97, 99 ), 1 ); // Edged weapon
        mgr.AddResource( 93, 1 ); // shield
        mgr.AddResource( Random.Range ( 93, 95 ), 1 ); // pole weapon
        mgr.AddResource( Random.Range ( 107, 109 ), 1 ); // pets

        // Values 1..3 run the styled block, so it happens 3 times in 4.
        var setStyle = Random.Range( 0, 4 );
        int amount;
        if ( setStyle != 0 )
        {
            // Follow a specific style
            amount = Random.Range( 0, 6 );
            mgr.AddResource( 17, amount );
            amount = Random.Range( 0, 4 );
            mgr.AddResource( 18, amount );
            amount = Random.Range( 0, 2 );
            mgr.AddResource( 20, amount );
        }

        // Completly random spread
        amount = Random.Range( 0, 2 );
        // Each of ids 32..39 is either skipped (amount 0) or given 4..7.
        mgr.AddResource( 32, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 33, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 34, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 35, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 36, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 37, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 38, amount * Random.Range( 4, 8 ) );
        amount = Random.Range( 0, 2 );
        mgr.AddResource( 39, amount * Random.Range( 4, 8 ) );

        var checkLogs = 0;
        // Sums only ids 33..39; id 32 does not count toward the check.
        for ( var i = 33; i < 40; i++ )
        {
            checkLogs += AManager<ResourceManager>.getInstance().materials[i];
        }
        // For example, if only 32 and 34 were granted, 34 alone decides the sum; a total under 4
        // adds 3..6 of id 35.
        if ( checkLogs < 4 )
        {
            AManager<ResourceManager>.getInstance().AddResource(35, Random.Range(3, 7)); // give more basic logs
        }
    }


    /// <summary>
    /// Rewrites saves.sav with this settlement's record first. It then snapshots each existing part
    /// file to a *backup.sav beside it and in backup/, and saves each manager in turn. On success
    /// the beside-file backup is deleted, while the backup/ copy stays. On failure the game pauses,
    /// the GUI shows the error, and the part file is restored from its backup.
    /// </summary>
    public void SaveGame()
    {
        Debug.Log(Time.timeSinceLevelLoad);
        // Calls made in the first 12 seconds after a level load do nothing.
        if (Time.timeSinceLevelLoad < 12f)
        {
            return;  // Don't save right after the level was loaded.
        }

        // Read saves.sav
        using (StreamReader sr = File.OpenText("saves/saves.sav")) {
            // The first line holds the record count. Each record then reads
            // name/day/units/lastPlay/size. This settlement's old record is dropped here and
            // written anew below.
            numberOfLoadGames = int.Parse( sr.ReadLine() );
            for ( int i = 0; i < numberOfLoadGames; i++ )
            {
                string[] word;
                word = sr.ReadLine().Split("/"[0]);
                if ( word[0] != settlementName )
                {
                    loadSettlementNames.Add(word[0]);
                    loadDayCounters.Add(word[1]);
                    loadUnitCounters.Add(word[2]);
                    loadLastPlays.Add(word[3]);
                    loadWorldSizes.Add(word[4]);
                }
            }
        }

        // Write saves.sav
        using (StreamWriter writeDir = new StreamWriter("saves/saves.sav")) {
            string temp = string.Empty;
            temp = string.Empty;
            // Kept records plus this settlement's fresh one.
            temp = temp + ( loadSettlementNames.Count + 1 );
            writeDir.WriteLine(temp);

            temp = string.Empty;
            // The trailing slash after mapSize matches the format of the other records.
            temp += settlementName + "/" + AManager<TimeManager>.getInstance().day + "/" + AManager<UnitManager>.getInstance().playerUnits.Count + "/" + AManager<TimeManager>.getInstance().GetRealtimeDate() + "/" + mapSize + "/";
            writeDir.WriteLine(temp);

            temp = string.Empty;
            for ( int i = 0; i < loadSettlementNames.Count; i++ ) {
                temp = string.Empty;
                temp += loadSettlementNames[i];
                temp += "/" + loadDayCounters[i];
                temp += "/" + loadUnitCounters[i];
                temp += "/" + loadLastPlays[i];
                temp += "/" + loadWorldSizes[i];
                temp += "/";
                writeDir.WriteLine(temp);
            }
        }


        // The second check covers a settlement folder that exists but has no backup subfolder.
        if (!Directory.Exists(Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + settlementName)) {
            Directory.CreateDirectory(Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + settlementName);
            Directory.CreateDirectory(Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + settlementName + Path.DirectorySeparatorChar + "backup");
        }

        if (!Directory.Exists(Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + settlementName  + Path.DirectorySeparatorChar + "backup")) {
            Directory.CreateDirectory(Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + settlementName  + Path.DirectorySeparatorChar + "backup");
        }

        // The parts write their numbers in one culture, so that any machine reads them back.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // The backups are made only when cd.sav exists, and then all seven part files are copied.
        if (File.Exists( "saves/" + settlementName + "/cd.sav" )) {
            File.Copy( "saves/" + settlementName + "/cd.sav", "saves/" + settlementName + "/cdbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/re.sav", "saves/" + settlementName + "/rebackup.sav", true);
            File.Copy( "saves/" + settlementName + "/cr.sav", "saves/" + settlementName + "/crbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/ti.sav", "saves/" + settlementName + "/tibackup.sav", true);
            File.Copy( "saves/" + settlementName + "/tr.sav", "saves/" + settlementName + "/trbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/un.sav", "saves/" + settlementName + "/unbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/de.sav", "saves/" + settlementName + "/debackup.sav", true);

            File.Copy( "saves/" + settlementName + "/cd.sav", "saves/" + settlementName + "/backup/cdbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/re.sav", "saves/" + settlementName + "/backup/rebackup.sav", true);
            File.Copy( "saves/" + settlementName + "/cr.sav", "saves/" + settlementName + "/backup/crbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/ti.sav", "saves/" + settlementName + "/backup/tibackup.sav", true);
            File.Copy( "saves/" + settlementName + "/tr.sav", "saves/" + settlementName + "/backup/trbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/un.sav", "saves/" + settlementName + "/backup/unbackup.sav", true);
            File.Copy( "saves/" + settlementName + "/de.sav", "saves/" + settlementName + "/backup/debackup.sav", true);
        }

        // Each manager returns an empty string on success and a message on failure. The chunk data
        // goes first, and each part is handled on its own, so one failure does not stop the rest.
        var saveError = string.Empty;

        // ChunkData.sav save and restore // Make sure it saves because it's most vital.
        saveError = AManager<ChunkManager>.getInstance().SaveChunkData( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/cdbackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "ChunkData: " + saveError;
            // Sets the menu index shown with the error, together with the pause just above.
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            // Without a backup, as on a first save, nothing is restored; the backup is then
            // removed either way.
            if ( File.Exists( "saves/" + settlementName + "/cdbackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/cdbackup.sav", "saves/" + settlementName + "/cd.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/cdbackup.sav" );
        }


        // UnitData.sav save and restore
        saveError = AManager<UnitManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/unbackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "UnitData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/unbackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/unbackup.sav", "saves/" + settlementName + "/un.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/unbackup.sav" );
        }


        // ResourceData.sav save and restore
        saveError = AManager<ResourceManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/rebackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "ResourceData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/rebackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/rebackup.sav", "saves/" + settlementName + "/re.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/rebackup.sav" );
        }


        // TerrainData.sav save and restore
        saveError = AManager<TerrainObjectManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/trbackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "TerrainData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/trbackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/trbackup.sav", "saves/" + settlementName + "/tr.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/trbackup.sav" );
        }


        // DesignData.sav save and restore
        saveError = AManager<DesignManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/debackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "DesignData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/debackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/debackup.sav", "saves/" + settlementName + "/de.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/debackup.sav" );
        }


        // CraftingData.sav save and restore
        saveError = AManager<CraftingManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/crbackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "CraftingData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/crbackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/crbackup.sav", "saves/" + settlementName + "/cr.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/crbackup.sav" );
        }


        // TimeData.sav save and restore
        saveError = AManager<TimeManager>.getInstance().SaveGame( settlementName );
        if ( saveError == string.Empty ) {
            File.Delete( "saves/" + settlementName + "/tibackup.sav" );
        } else {
            Time.timeScale = 0;
            AManager<GUIManager>.getInstance().saveError = "TimeData: " + saveError;
            AManager<GUIManager>.getInstance().escapeMenu = 8;
            if ( File.Exists( "saves/" + settlementName + "/tibackup.sav" ) ) {
                File.Copy( "saves/" + settlementName + "/tibackup.sav", "saves/" + settlementName + "/ti.sav", true);
            }
            File.Delete( "saves/" + settlementName + "/tibackup.sav" );
        }


        // Clear memory
        loadSettlementNames.Clear();
        loadDayCounters.Clear();
        loadUnitCounters.Clear();
        loadLastPlays.Clear();
        loadWorldSizes.Clear();

        // Save our options
        AManager<Options>.getInstance().SaveConfig();
        CultureInfo.CurrentCulture = culture;

        AManager<GUIManager>.getInstance().AddTextLine("Game saved.");
    }

    /// <summary>
    /// Copies the sizes into ChunkManager before it creates or loads chunk data. It then passes the
    /// world edge to the controller.
    /// </summary>
    public void CreateWorldChunks( string gameFolder)
    {
        AManager<ChunkManager>.getInstance().voxelSize = voxelSize;
        AManager<ChunkManager>.getInstance().chunkSize.x = chunkSizeX;
        AManager<ChunkManager>.getInstance().chunkSize.y = chunkSizeY;
        AManager<ChunkManager>.getInstance().chunkSize.z = chunkSizeZ;
        AManager<ChunkManager>.getInstance().worldSize.x = worldSizeX;
        AManager<ChunkManager>.getInstance().worldSize.y = worldSizeY;
        AManager<ChunkManager>.getInstance().worldSize.z = worldSizeZ;

        if (gameFolder == string.Empty) {
            AManager<ChunkManager>.getInstance().CreateChunkData();
        } else {
            AManager<ChunkManager>.getInstance().LoadChunkData(gameFolder);
        }

        controllerObj.GetComponent<ControlPlayer>().worldEdge = GetEdgePosition();
    }

    /// <summary>
    /// worldSizeX / 2 is integer division, so 12 and 13 both give 6. With chunkSizeX 10 and
    /// voxelSize 0.2 that is 6 * 0.2 * 10 - 0.1 = 11.9.
    /// </summary>
    public float GetEdgePosition()
    {
        return ( worldSizeX / 2 * voxelSize * chunkSizeX - voxelSize / 2 );
    }
}
