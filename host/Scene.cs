// The scene builder: the one place that knows what the game's scene held. It makes every manager and
// prefab that the game's code finds, sets the inspector values in code from data/, gives art blank
// placeholders, marks prefabs as assets, and ends the loading so that every Awake runs before any Start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Program calls PrepareFolder first and then Build. PrepareFolder changes the current
    /// directory, and DefaultDataDir is built from AppContext.BaseDirectory, so it still finds
    /// data/ afterwards.
    /// </summary>
    public static class Scene
    {
        /// <summary>The data/ folder copied beside the host's build output.</summary>
        public static string DefaultDataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

        /// <summary>
        /// Makes dir the working folder with a saves/ folder, copying the default saves/ files of
        /// data/ into it where they are missing.
        /// </summary>
        public static void PrepareFolder(string dir, string dataDir)
        {
            // CreateDirectory does nothing if saves/ already exists, so a folder from an earlier
            // run can be reused.
            Directory.CreateDirectory(Path.Combine(dir, "saves"));
            foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "saves")))
            {
                string target = Path.Combine(dir, "saves", Path.GetFileName(file));
                // Files already in the working folder are kept. Only missing defaults are copied,
                // so saves made in an earlier run stay as they were.
                if (!File.Exists(target)) File.Copy(file, target);
            }
            // The directory is changed last, after the copy has used the paths built above. From
            // here on, relative paths in the game resolve inside dir.
            Directory.SetCurrentDirectory(dir);
        }

        /// <summary>Builds a fresh scene from the data in dataDir, ready for EngineLoop.RunFrame.</summary>
        public static void Build(string dataDir)
        {
            EngineLoop.Reset();
            // Scripts give points in this 1920 by 1080 screen. ScriptRunner flips y with
            // Screen.height, so a GUI point at y = 0 becomes mouse y 1080.
            Screen.width = 1920;
            Screen.height = 1080;
            // Set again on every Build, so a scene built after another starts at normal speed and
            // with no quit pending.
            Time.timeScale = 1f;
            Application.quitRequested = false;
            EngineLoop.loading = true;
            // GameData reads and parses every file before the builder makes any object, so bad
            // data fails before a half-built scene exists. EndLoading comes only after the builder
            // has set every field.
            new SceneBuilder(new GameData(dataDir)).Build();
            EngineLoop.EndLoading();
        }
    }

    /// <summary>
    /// Used once per scene. Build makes the prefabs first and keeps them in the fields below, then
    /// makes the managers and hands those prefabs to them.
    /// </summary>
    internal class SceneBuilder
    {
        private readonly GameData data;
        /// <summary>
        /// The game's assembly, found through AManager&lt;&gt;. InspectorFields walks only types
        /// from this assembly, and GameType finds types by name in it.
        /// </summary>
        private static readonly Assembly game = typeof(AManager<>).Assembly;

        // Prefabs
        private Transform[] resourceObjects;
        /// <summary>
        /// One prefab per block id. MakeBlocks makes ids 0 to 99, so the list index equals the
        /// block id.
        /// </summary>
        private List<Transform> blockObjects;
        /// <summary>
        /// Indexed by structure slot, with null where structures.txt has no entry for that slot.
        /// MakeController and MakeGUI read from it.
        /// </summary>
        private Transform[] buildObjects;
        /// <summary>
        /// The ground fire prefab made in MakeTerrainPrefabs. MakeArrow copies this field into each
        /// arrow's fireObj.
        /// </summary>
        private Transform groundFire;

        public SceneBuilder(GameData data) { this.data = data; }

        // ------------------------------------------------------------------------------------
        // Plain helpers

        private static GameObject Obj(string name, Transform parent = null, string tag = null)
        {
            // The parent is set through transform.parent. A null parent leaves the object at the
            // root, and a null tag leaves the tag as it is.
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent;
            if (tag != null) go.tag = tag;
            return go;
        }

        private static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
        {
            var go = Obj(name, parent);
            // Set after parenting, so the position is relative to the parent.
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A prefab root: marked as an asset once it is complete (see Asset).</summary>
        private static GameObject Prefab(string name, string tag = null)
        {
            // The same as Obj at the root. The difference lies with the callers: each one passes
            // the finished object to Asset.
            return Obj(name, null, tag);
        }

        private static Transform Asset(GameObject go)
        {
            // Callers store the returned transform in manager fields, so an asset is always
            // reached through its transform.
            EngineLoop.MarkAsset(go);
            return go.transform;
        }

        /// <summary>A visible part: a mesh filter and a renderer with a blank material.</summary>
        private static MeshRenderer Visual(GameObject go)
        {
            var filter = go.AddComponent<MeshFilter>();
            // Every visual gets its own empty mesh and a blank material, so no two objects share a
            // mesh.
            filter.mesh = new Mesh();
            var r = go.AddComponent<MeshRenderer>();
            r.material = Blank<Material>();
            return r;
        }

        private static GameObject VisualChild(Transform parent, string name)
        {
            var go = Child(parent, name);
            Visual(go);
            return go;
        }

        private static T Blank<T>() where T : class { return (T)Blank(typeof(T)); }

        /// <summary>A blank placeholder for an art asset (texture, material, clip, font, skin...).</summary>
        private static object Blank(Type t)
        {
            // Both texture types get a 4 by 4 Texture2D. Materials get a shader named "Diffuse".
            // Any other type is created with its parameterless constructor, which may be
            // non-public because of the true argument.
            if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(4, 4);
            if (t == typeof(Mesh)) return new Mesh();
            if (t == typeof(Material)) return new Material(new Shader { name = "Diffuse" });
            return Activator.CreateInstance(t, true);
        }

        /// <summary>
        /// IsArt matches these exact types only, so a field whose type derives from one of them
        /// gets no placeholder.
        /// </summary>
        private static readonly Type[] artTypes =
        {
            typeof(Texture2D), typeof(Texture), typeof(Material), typeof(AudioClip), typeof(Font), typeof(GUISkin), typeof(Shader), typeof(Mesh),
        };

        private static bool IsArt(Type t) { return artTypes.Contains(t); }

        private static IEnumerable<FieldInfo> InspectorFields(Type type)
        {
            // Walks up from the script's type while each base type is still in the game's
            // assembly. It stops at the first engine base class, so engine fields are never
            // touched. DeclaredOnly lists each field once, at the level that declares it, and
            // readonly fields are skipped.
            for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        private static bool Serializable(Type t)
        {
            // Decides which element types get an empty array or list: strings, enums, any value
            // type and any engine object.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType;
        }

        /// <summary>
        /// What the engine's serialisation gives every script in a scene: lists, arrays and strings
        /// are never null, a GUIStyle is an empty style, and (with art) every texture, material,
        /// clip and font field left empty gets a blank placeholder (an art array gets one).
        /// </summary>
        private static T Inspector<T>(T c, bool art = true) where T : Component
        {
            foreach (FieldInfo f in InspectorFields(c.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(c);
                // A field that already holds a value is left alone. Engine objects are tested
                // through UnityEngine.Object, so that type's own null test decides whether the
                // field is empty.
                if (value is Object o ? o != null : value != null) continue;
                // The tests run in order, and the first match wins. Strings get "", styles get a
                // new GUIStyle, art gets a blank, and rank-one arrays and List<T> of serializable
                // elements get empty collections. Any other type stays null.
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t == typeof(GUIStyle)) f.SetValue(c, new GUIStyle());
                else if (art && IsArt(t))
                {
                    object blank = Blank(t);
                    if (blank is Texture tex) tex.name = f.Name; // so that the screen record names what is drawn
                    f.SetValue(c, blank);
                }
                else if (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
                {
                    // An art element type gets one blank, so a Texture2D[] field becomes a
                    // one-entry array holding a 4 by 4 texture. Other arrays, such as int[],
                    // become empty.
                    Array a = Array.CreateInstance(t.GetElementType(), art && IsArt(t.GetElementType()) ? 1 : 0);
                    if (a.Length == 1) a.SetValue(Blank(t.GetElementType()), 0);
                    f.SetValue(c, a);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
            return c;
        }

        /// <summary>Adds a script and gives it its inspector defaults.</summary>
        private static T Add<T>(GameObject go) where T : Component
        {
            // AddComponent runs first, and Inspector then fills only the fields the new script
            // left empty.
            return Inspector(go.AddComponent<T>());
        }

        private static Component Add(GameObject go, Type type)
        {
            return Inspector(go.AddComponent(type));
        }

        /// <summary>
        /// The true argument makes a name missing from the game's assembly throw at once, instead
        /// of returning null.
        /// </summary>
        private static Type GameType(string name) { return game.GetType(name, true); }

        private static void Set(object target, string field, object value)
        {
            // Reaches non-public fields as well. A name that does not exist leaves f null, and
            // SetValue then throws.
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, value);
        }

        private static BoxCollider Box(GameObject go, Vector3 size)
        {
            var b = go.AddComponent<BoxCollider>();
            b.size = size;
            return b;
        }

        /// <summary>
        /// Copies the array into a new list, so each manager field owns its own list. A name
        /// missing from itemlists.txt throws.
        /// </summary>
        private List<int> ItemList(string name) { return new List<int>(data.itemLists[name]); }

        private static Vector3 V3(string s)
        {
            // The text is "x,y,z" in invariant culture, so "0,0.2,0" gives (0, 0.2, 0). Extra
            // parts are ignored, and fewer than three throw.
            float[] p = s.Split(',').Select(GameData.Float).ToArray();
            return new Vector3(p[0], p[1], p[2]);
        }

        private static Vector2 V2(string s)
        {
            float[] p = s.Split(',').Select(GameData.Float).ToArray();
            return new Vector2(p[0], p[1]);
        }

        private static string[] Words(string s) { return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }

        // ------------------------------------------------------------------------------------
        // The scene

        public void Build()
        {
            // Prefabs first: they are assets and get no messages.
            resourceObjects = MakeResources();
            // Resources come before the blocks, and structures before the controller, because
            // MakeController reads buildObjects[0]. The access point is kept for MakeDesign.
            blockObjects = MakeBlocks();
            buildObjects = MakeStructures();
            Transform accessPoint = MakeAccessPoint();

            // Scene objects, in the order their Start runs: WorldManager's Start sets voxelSize
            // before ControlPlayer's reads it, and ResourceManager's Start makes materials before
            // GUIManager's Start reads it.
            var world = Obj("World");
            var worldManager = Add<WorldManager>(world);
            // Noise sits on the same object as WorldManager.
            Add(world, typeof(Noise));

            var resources = Obj("ResourceManager");
            var resourceManager = Add<ResourceManager>(resources);

            var time = Obj("TimeManager");
            var timeManager = Add<TimeManager>(time);

            // The GUI before the controller: GUIManager's OnGUI clears mouseInGUI before ControlPlayer's
            // draws the selected structure's window, which sets it, so a click on that window is not
            // also taken as a click on the world.
            var gui = Obj("GUI");
            var guiManager = Add<GUIManager>(gui);
            Add<HumanSettlerWindow>(gui);
            Add<CraftingQueueWindow>(gui);
            Add<ResourceWindow>(gui);
            Add<StorageCapWindow>(gui);
            Add<ContextWindow>(gui);
            Add<FPSCounter>(gui);

            // Needs the TimeManager because the sun and moon lights in the controller's sky are
            // handed to it.
            var controller = MakeController(timeManager);

            var chunks = Obj("ChunkManager");
            var chunkManager = Add<ChunkManager>(chunks);
            // The pathfinder sits on the ChunkManager's object.
            Add(chunks, typeof(PathFindingManager));

            var water = Obj("Water");
            var waterManager = Add<WaterManager>(water);

            var terrain = Obj("TerrainObjectManager");
            var terrainManager = Add<TerrainObjectManager>(terrain);

            var units = Obj("UnitManager");
            var unitManager = Add<UnitManager>(units);

            var design = Obj("DesignManager");
            var designManager = Add<DesignManager>(design);

            var crafting = Obj("CraftingManager");
            var craftingManager = Add<CraftingManager>(crafting);

            var assets = Obj("EntityAssetManager");
            var entityAssets = Add<EntityAssetManager>(assets);

            var options = Obj("Options");
            var optionsManager = Add<Options>(options);


            var map = Obj("MapManager");
            Add(map, typeof(MapManager));

            var music = Obj("MusicManager");
            // The AudioSource is added before MusicManager, so it is already present when that
            // script is added.
            music.AddComponent<AudioSource>();
            Add(music, typeof(MusicManager));

            // World
            worldManager.chunkSizeX = 32;
            // 8 by 48 by 8 chunks of 32 by 1 by 32 voxels, each voxel 0.2 units. A world is 256
            // voxels, or 51.2 units, across. The ChunkManager and DesignManager get the same
            // numbers below, and all of them must stay equal.
            worldManager.chunkSizeY = 1;
            worldManager.chunkSizeZ = 32;
            worldManager.worldSizeX = 8;
            worldManager.worldSizeY = 48;
            worldManager.worldSizeZ = 8;
            worldManager.voxelSize = 0.2f;
            worldManager.controllerObj = controller.transform;
            worldManager.waterChunk = water.transform;
            worldManager.mapSize = "Small";
            var pickBox = Obj("PickBox", null, "PickPlane");
            // Layer 8, the same layer as the chunk prefab.
            pickBox.layer = 8;
            Box(pickBox, Vector3.one);
            worldManager.pickBox = pickBox.transform;
            var bedRock = Obj("BedRock");
            Visual(bedRock);
            bedRock.transform.position = new Vector3(0, 200, 0);
            worldManager.bedRock = bedRock.transform;
            // The same chunk prefab is also given to ChunkManager as chunkObject.
            worldManager.newChunkObj = MakeChunkObject();

            // Resources
            resourceManager.resourceObjects = resourceObjects;
            resourceManager.buildObjects = buildObjects;
            // Each public ResourceManager field whose name starts with "listIndex" gets the
            // itemlists.txt line of the same name. A field with no matching line throws.
            foreach (FieldInfo f in typeof(ResourceManager).GetFields().Where(f => f.Name.StartsWith("listIndex")))
                f.SetValue(resourceManager, ItemList(f.Name));
            // Each list holds the indexes of the resources whose storage column has that number.
            // For example, a resource with storage 4 goes into woodResources. currentStored has
            // one entry for each number from 0 to 9.
            resourceManager.barrelResources = Stored(1);
            resourceManager.buildingResources = Stored(2);
            resourceManager.miningResources = Stored(3);
            resourceManager.woodResources = Stored(4);
            resourceManager.wheatResources = Stored(5);
            resourceManager.weaponResources = Stored(6);
            resourceManager.armorResources = Stored(7);
            resourceManager.toolResources = Stored(8);
            resourceManager.miscResources = Stored(9);
            resourceManager.currentStored = new float[10];
            resourceManager.foodDifference = new List<int>();

            // Time: the light colours are read from rows 0 to 2 of a 256-wide strip.
            timeManager.lightTexture = new Texture2D(256, 3);
            timeManager.terrainMaterial = Blank<Material>();

            // Chunks and water
            chunkManager.blockObjects = blockObjects;
            chunkManager.fullStoneMesh = new Mesh();
            // Must match the WorldManager settings above.
            chunkManager.voxelSize = 0.2f;
            chunkManager.chunkSize = new Vector3(32, 1, 32);
            chunkManager.worldSize = new Vector3(8, 48, 8);
            chunkManager.unitMgrObj = units.transform;
            chunkManager.waterChunk = water.transform;
            chunkManager.chunkObject = worldManager.newChunkObj;
            // Also sets groundFire, which MakeArrow reads.
            MakeTerrainPrefabs(chunkManager, terrainManager);

            waterManager.waterChunkObj = MakeWaterChunk();
            waterManager.waterBlocks = new List<Vector4>();
            waterManager.waterFillUpObj = Asset(MakeVisualPrefab("WaterFillUp"));
            waterManager.waterFillSideObj = Asset(MakeVisualPrefab("WaterFillSide"));
            waterManager.waterFillDiagObj = Asset(MakeVisualPrefab("WaterFillDiag"));

            // Units and their art
            MakeEntityAssets(entityAssets);
            MakeUnits(unitManager, controller.transform, entityAssets);

            // Designations and crafting
            MakeDesign(designManager, controller.GetComponent<ControlPlayer>(), accessPoint);
            craftingManager.goblinFireObj = MakeGoblinFire();
            worldManager.goblinFireObj = null;

            // Options
            optionsManager.keys = new KeyCode[24];
            optionsManager.modifiers = new KeyCode[24];
            optionsManager.actions = new string[24];
            foreach (KeyEntry k in data.keys)
            {
                optionsManager.keys[k.slot] = (KeyCode)Enum.Parse(typeof(KeyCode), k.key);
                optionsManager.modifiers[k.slot] = (KeyCode)Enum.Parse(typeof(KeyCode), k.modifier);
                optionsManager.actions[k.slot] = k.action;
            }
            // Space-separated booleans such as "true false". bool.Parse ignores case, and the file
            // decides how many there are. Each settings key read here must exist, or the lookup
            // throws.
            optionsManager.toggleOptions = Words(data.settings["toggleOptions"]).Select(bool.Parse).ToArray();
            optionsManager.scrollSpeed = GameData.Float(data.settings["scrollSpeed"]);
            optionsManager.zoomSpeed = GameData.Float(data.settings["zoomSpeed"]);
            optionsManager.rotateSpeed = GameData.Float(data.settings["rotateSpeed"]);
            optionsManager.musicVolume = GameData.Float(data.settings["musicVolume"]);
            optionsManager.soundfxVolume = GameData.Float(data.settings["soundfxVolume"]);
            optionsManager.drawDistance = GameData.Float(data.settings["drawDistance"]);
            var cp = controller.GetComponent<ControlPlayer>();
            // The option cameras are the RTS and adventurer cameras made in MakeController.
            optionsManager.cameraMain = cp.RTScamera;
            optionsManager.cameraFP = cp.adventurerCam;

            // GUI
            MakeGUI(guiManager, controller.transform);
        }

        // ------------------------------------------------------------------------------------
        // Resources, blocks and structures

        private List<int> Stored(int storage)
        {
            // Keeps data order, so the list follows resources.txt.
            return data.resources.Where(r => r.storage == storage).Select(r => r.index).ToList();
        }

        private Transform[] MakeResources()
        {
            // 150 slots indexed by resource number. A number with no row gets a placeholder named
            // "Resource i" with only its indexes set. Rows numbered 150 or higher are not built,
            // and a repeated number makes ToDictionary throw.
            var objects = new Transform[150];
            var byIndex = data.resources.ToDictionary(r => r.index);
            for (int i = 0; i < objects.Length; i++)
            {
                byIndex.TryGetValue(i, out ResourceEntry e);
                var go = Prefab(e != null ? e.name : "Resource " + i);
                Visual(go);
                var r = Add<Resource>(go);
                r.resourceIndex = i;
                r.objIndex = i;
                if (e != null)
                {
                    r.resourceName = e.name;
                    r.craftedName = e.name;
                    r.info = e.name + ".";
                    r.worth = e.worth;
                    r.mass = e.mass;
                    r.storageIndex = e.storage;
                    r.crafters = e.crafters;
                    r.workshopTags = e.workshops;
                    r.craftTime = e.craftTime;
                    r.amountCrafted = e.amount;
                    r.difficulty = e.difficulty;
                    r.resourceTypes = e.recipeTypes;
                    r.resourceAmounts = e.recipeAmounts;
                    r.stackAmount = 1;
                    if (e.equipment != null)
                    {
                        var q = Add<Equipment>(go);
                        // The columns are type, damageMod, damageReduction, range and
                        // chanceToBreak. Type and chance are cast to int, which drops any
                        // fraction, so 2.0 becomes 2.
                        q.type = (int)e.equipment[0];
                        q.damageMod = e.equipment[1];
                        q.damageReduction = e.equipment[2];
                        q.range = e.equipment[3];
                        q.chanceToBreak = (int)e.equipment[4];
                        q.equipmentName = e.name;
                        q.resourceIndex = i;
                    }
                }
                objects[i] = Asset(go);
            }
            // The block a building material makes (the build menu's buildTile): the block of the
            // same name that it builds, else the first block that it builds.
            foreach (BlockEntry b in data.blocks)
            {
                // Block id 0 is skipped, which lets r.block == 0 stand for "no block yet". Blocks
                // whose resource lies outside 0 to 149 are skipped too.
                if (b.id == 0 || b.resource < 0 || b.resource >= objects.Length) continue;
                var r = objects[b.resource].GetComponent<Resource>();
                // The first block of a resource sets its block. A later block replaces it only if
                // its name equals the resource name. For resource "Stone" with blocks 3 "Cobble"
                // and 5 "Stone", the block ends up 5.
                if (r.block == 0 || b.name == r.resourceName) r.block = b.id;
            }
            return objects;
        }

        private List<Transform> MakeBlocks()
        {
            var list = new List<Transform>();
            var byId = data.blocks.ToDictionary(b => b.id);
            // Always ids 0 to 99. An id with no row gets health 5, no flamability and resource 0,
            // and ids of 100 or more in blocks.txt are not built.
            for (int id = 0; id < 100; id++)
            {
                byId.TryGetValue(id, out BlockEntry e);
                var go = Prefab(e != null ? e.name : "Block " + id);
                var r = Add<Resource>(go);
                r.block = id;
                r.resourceName = e != null ? e.name : "";
                r.blockHealth = e != null ? e.blockHealth : 5;
                r.flamability = e != null ? e.flamability : 0f;
                r.resourceIndex = e != null ? e.resource : 0;
                list.Add(Asset(go));
            }
            return list;
        }

        private Transform MakeAccessPoint()
        {
            // Tagged "Access Point", with a space.
            var go = Prefab("AccessPoint", "Access Point");
            Visual(go);
            return Asset(go);
        }

        private Transform[] MakeStructures()
        {
            // Sized to the highest slot plus one, with null in unused slots. An empty
            // structures.txt makes Max throw.
            var objects = new Transform[data.structures.Max(s => s.slot) + 1];
            foreach (StructureEntry s in data.structures)
            {
                // A structure with no tag key gets "" from Get rather than null, so its tag is set
                // to "".
                var go = Prefab(s.name, s.Get("tag"));
                VisualChild(go.transform, "Model");
                Box(go, Vector3.one * 0.2f);
                var b = Add<BuildStructure>(go);
                b.structureName = s.name;
                b.givenName = s.name;
                b.tooltipInfo = s.Get("tooltip");
                b.resourceObjIndex = s.slot;
                b.crafters = GameData.List(s.Get("crafters", "-"));
                // Cost is space-separated type:amount pairs, so "3:10 5:2" gives types {3, 5} and
                // amounts {10, 2}.
                var cost = Words(s.Get("cost")).Select(p => p.Split(':')).ToArray();
                b.resourceTypes = cost.Select(p => GameData.Int(p[0])).ToArray();
                b.resourceAmounts = cost.Select(p => GameData.Int(p[1])).ToArray();
                // The second argument of each Get is the default used when the key is absent.
                b.craftingDelay = GameData.Float(s.Get("delay", "1"));
                b.expAwarded = GameData.Int(s.Get("exp", "0"));
                b.health = GameData.Float(s.Get("health", "100"));
                b.fire = GameData.Float(s.Get("fire", "0"));
                b.flammability = GameData.Float(s.Get("flammability", "0.3"));
                b.bedQuality = GameData.Float(s.Get("bedQuality", "0"));
                b.shape = s.Get("shape");
                b.showAccessPoints = true;
                // Only the exact text "true" counts as built. Unbuilt structures start in choosing
                // mode.
                b.isBuilt = s.Get("built") == "true";
                b.choosing = !b.isBuilt;
                // Each of these keys holds space-separated "x,y,z" offsets. A structure has
                // attached set only when it lists attach offsets.
                b.blocksUnwalkable = Words(s.Get("unwalkable")).Select(V3).ToList();
                b.blocksWalkAbove = Words(s.Get("walkAbove")).Select(V3).ToList();
                b.blocksSurface = Words(s.Get("surface")).Select(V3).ToList();
                b.blocksSpacers = Words(s.Get("spacers")).Select(V3).ToList();
                b.blocksAttach = Words(s.Get("attach")).Select(V3).ToList();
                b.attached = b.blocksAttach.Count > 0;
                // Stand positions are space-separated "a,b" pairs read with V2.
                b.standPos = Words(s.Get("stand")).Select(V2).ToArray();
                b.workshopToolIndexes = GameData.Ints(s.Get("tools")).ToList();
                string[] fuel = Words(s.Get("fuel"));
                b.coalFuel = fuel.Contains("coal");
                b.woodFuel = fuel.Contains("wood");
                b.blacksmith = s.Get("blacksmith") == "true";
                // Two numbers, the storage index and then the amount. An absent key gives "0 0".
                string[] storage = Words(s.Get("storage", "0 0"));
                b.storageIndex = GameData.Int(storage[0]);
                b.storageAmount = GameData.Int(storage[1]);
                b.ownerName = "";
                // A comma list of name:kind entries. "light" adds a switched-off light, "lit" an
                // on one, and "particles" and "door" add those parts. Any other kind gives a bare
                // child, and an entry with no colon throws at part[1].
                foreach (string child in GameData.List(s.Get("children", "-")))
                {
                    string[] part = child.Split(':');
                    var c = Child(go.transform, part[0]);
                    if (part[1] == "light" || part[1] == "lit") { var l = c.AddComponent<Light>(); l.enabled = part[1] == "lit"; l.range = 12; }
                    else if (part[1] == "particles") c.AddComponent<ParticleSystem>();
                    else if (part[1] == "door")
                    {
                        // The door's trigger: its two blocks, reaching half a block to either side, where units and enemies meet it.
                        Add<Door>(c);
                        BoxCollider t = Box(c, new Vector3(0.4f, 0.4f, 0.4f));
                        // The centre is raised by 0.2, so the 0.4 box runs from the door's base at
                        // 0 up to 0.4.
                        t.center = new Vector3(0, 0.2f, 0);
                        t.isTrigger = true;
                    }
                }
                if (s.Get("audio") == "true") go.AddComponent<AudioSource>().clip = Blank<AudioClip>();
                if (s.Get("animation") == "true") go.AddComponent<Animation>();
                // Only a structure tagged "Ballista" gets the barrel, target zone and bolt.
                if (s.Get("tag") == "Ballista") MakeBallista(go);
                objects[s.slot] = Asset(go);
            }
            return objects;
        }

        /// <summary>
        /// The ballista's parts. The barrel sits on a mount turned (x to y, y to z, z to x) so that
        /// the barrel's rest rotation, (0, 0, 270) as the settings panel sets it, points the bolt to
        /// the front (+z, away from the operator's stand), its local y is the vertical axis of the
        /// horizontal slider and its local z the axis of the tilt. On the barrel, the target zone: a
        /// trigger box that reports enemies where the bolt flies (the barrel's -x), so it follows the
        /// aim. Then the selection highlight, the bolt prefab, and blank materials and sounds.
        /// </summary>
        private void MakeBallista(GameObject go)
        {
            var ballista = Add<Ballista>(go);
            var mount = Child(go.transform, "Mount", new Vector3(0, 0.32f, 0));
            mount.transform.localRotation = new Quaternion(0.5f, 0.5f, 0.5f, 0.5f);
            ballista.barrel = Child(mount.transform, "Barrel").transform;
            ballista.barrel.localRotation = Quaternion.Euler(0, 0, 270);
            var trigger = VisualChild(ballista.barrel, "TargetZone");
            // The centre is 2.2 along -x and the box is 4 long, so the zone runs from -0.2 to
            // -4.2, starting one voxel out along the bolt's path.
            trigger.transform.localPosition = new Vector3(-2.2f, 0, 0);
            Box(trigger, new Vector3(4f, 1f, 1.6f)).isTrigger = true;
            Add<TriggerZone>(trigger);
            ballista.trigger = trigger.transform;
            ballista.highlight = VisualChild(go.transform, "Highlight").transform;
            // The highlight starts hidden.
            ballista.highlight.renderer.enabled = false;
            ballista.ammoObj = MakeArrow("BallistaBolt", "ballistabolt");
            ballista.targetMaterial = Blank<Material>();
            ballista.highlightMaterial = Blank<Material>();
            ballista.loadSFX = Blank<AudioClip>();
            ballista.fireSFX = Blank<AudioClip>();
        }

        // ------------------------------------------------------------------------------------
        // The controller rig: ControlPlayer before MigrantFactionController, so the pools register
        // on the player's faction; its cameras, sky and selector prefabs.

        private GameObject MakeController(TimeManager timeManager)
        {
            var controller = Obj("Controller");
            // The rig starts at (0.1, 2, -0.1).
            controller.transform.position = new Vector3(0.1f, 2, -0.1f);
            var cp = Add<ControlPlayer>(controller);
            // Found by name in the game's assembly and added after ControlPlayer.
            Add(controller, GameType("MigrantFactionController"));

            // 3 up and 3 back, pitched down 45 degrees, so the camera looks along (0, -1, 1)
            // straight at the controller's origin.
            var rts = Child(controller.transform, "RTSCamera", new Vector3(0, 3, -3));
            rts.tag = "MainCamera";
            rts.transform.localEulerAngles = new Vector3(45, 0, 0);
            rts.AddComponent<Camera>();
            rts.AddComponent<AudioListener>();
            rts.AddComponent<SSAOEffectDepthCutoff>().enabled = false;
            cp.RTScamera = rts.transform;

            var full = Child(controller.transform, "FullCamera");
            full.tag = "MainCamera";
            // All three cameras carry the MainCamera tag, but only the RTS camera starts with its
            // Camera and AudioListener enabled.
            full.AddComponent<Camera>().enabled = false;
            full.AddComponent<AudioListener>().enabled = false;
            cp.fullCamera = full.transform;

            // Unlike the other two cameras, the adventurer camera is not a child of the
            // controller.
            var adventurer = Obj("AdventurerCamera");
            adventurer.tag = "MainCamera";
            adventurer.AddComponent<Camera>().enabled = false;
            adventurer.AddComponent<AudioListener>().enabled = false;
            adventurer.AddComponent<SSAOEffectDepthCutoff>().enabled = false;
            cp.adventurerCam = adventurer.transform;

            // The sky dome with the sun and moon that TimeManager turns with the time of day.
            var sky = Obj("Sky");
            VisualChild(sky.transform, "skydome");
            var sun = Child(sky.transform, "Sun");
            var sunLight = Child(sun.transform, "SunLight");
            // The sun and moon lights are children of one Sun object, with shadow strengths 1 and
            // 0.5.
            sunLight.AddComponent<Light>().shadowStrength = 1f;
            VisualChild(sunLight.transform, "SunBillboard");
            var moonLight = Child(sun.transform, "MoonLight");
            moonLight.AddComponent<Light>().shadowStrength = 0.5f;
            VisualChild(moonLight.transform, "MoonBillboard");
            cp.sky = sky.transform;
            timeManager.sunLight = sunLight.transform;
            timeManager.moonLight = moonLight.transform;

            var highlight = Obj("EntityHighlight");
            // The highlight and destination markers start with their renderers off.
            Visual(highlight).enabled = false;
            cp.entityHighlight = highlight.transform;
            var destination = Obj("EntityDestination");
            Visual(destination).enabled = false;
            cp.entityDestination = destination.transform;

            // The generic selector is a one-voxel box from its corner, scaled in blocks; the chop
            // designation takes the trees inside its collider.
            cp.GenericDesignationSelector = Asset(Zone("GenericDesignationSelector", typeof(GenericDesignation)));
            cp.FarmDesignationSelector = Asset(FarmZone("FarmDesignationSelector"));
            cp.RoadDesignationSelector = Asset(Zone("RoadDesignationSelector", typeof(RoadDesignation)));
            cp.HallDesignationSelector = Asset(Selector("HallDesignationSelector", typeof(HallDesignation)));
            cp.LivestockDesignationSelector = Asset(Zone("LivestockDesignationSelector", typeof(LivestockDesignation)));
            // The target box is a plain visual with no script.
            cp.targetBox = Asset(Selector("TargetBox", null));
            cp.patrolBox = Asset(PatrolMarker("PatrolBox"));
            // The structure in slot 0, or null if structures.txt has no slot 0.
            cp.buildObj = buildObjects[0];
            cp.topHeight = 4.7f;
            return controller;
        }

        private static GameObject Selector(string name, Type script)
        {
            var go = Prefab(name);
            Visual(go);
            if (script != null) Add(go, script);
            return go;
        }

        /// <summary>
        /// A selector with a one-voxel box from its corner, scaled in blocks to its area: a zone's or a guard
        /// point's box lies over the ground blocks it is placed on, and a click on it selects its window.
        /// </summary>
        private static GameObject Zone(string name, Type script)
        {
            var go = Selector(name, script);
            // A one-voxel box whose centre is at (0.1, 0.1, 0.1), so it spans 0 to 0.2 on each
            // axis from the object's corner. Scaling the object by (3, 1, 2) makes it cover 0.6 by
            // 0.2 by 0.4.
            Box(go, new Vector3(0.2f, 0.2f, 0.2f)).center = new Vector3(0.1f, 0.1f, 0.1f);
            return go;
        }

        /// <summary>
        /// A patrol point marker, over the middle of its cell: a one-voxel box on the ground block under it,
        /// so that a click selects its window and the cell stays free to walk. Its line to the next point
        /// is a flat line mesh in a child.
        /// </summary>
        private static GameObject PatrolMarker(string name)
        {
            var go = Selector(name, typeof(PatrolSelector));
            // Centred in x and z and 0.1 down, so the box spans -0.2 to 0 vertically, the block
            // under the marker.
            Box(go, new Vector3(0.2f, 0.2f, 0.2f)).center = new Vector3(0f, -0.1f, 0f);
            var line = VisualChild(go.transform, "line");
            // The line renderer type is found by name in the game's assembly.
            Add(line, GameType("FlatLineRenderer"));
            go.GetComponent<PatrolSelector>().line = line.transform;
            return go;
        }

        /// <summary>A farm zone: no blocks yet, a farm tick every 40 seconds, reseeding after harvest.</summary>
        private static GameObject FarmZone(string name)
        {
            var go = Zone(name, typeof(FarmDesignation));
            var farm = go.GetComponent<FarmDesignation>();
            // An empty state list, so a new farm zone holds no plots.
            farm.farmState = new List<int>();
            farm.growthRate = 1f;
            farm.replant = true;
            return go;
        }

        private static GameObject MakeVisualPrefab(string name, string tag = null)
        {
            var go = Prefab(name, tag);
            Visual(go);
            return go;
        }

        // ------------------------------------------------------------------------------------
        // Chunks, water, trees, shrubs and the other objects placed in chunks

        private static Transform MakeChunkObject()
        {
            var go = Prefab("Chunk");
            // Layer 8, shared with the pick box.
            go.layer = 8;
            Visual(go);
            return Asset(go);
        }

        private static Transform MakeWaterChunk()
        {
            var go = Prefab("WaterChunk");
            Visual(go);
            Add<WaterChunk>(go);
            return Asset(go);
        }

        private void MakeTerrainPrefabs(ChunkManager chunks, TerrainObjectManager terrain)
        {
            // Tree: the stump, saplings and the round and pine variants that TreeFlora shows.
            var tree = Prefab("Tree", "Tree");
            // A trigger one voxel wide and three tall, centred on the tree's origin.
            Box(tree, new Vector3(0.2f, 0.6f, 0.2f)).isTrigger = true;
            VisualChild(tree.transform, "treestump");
            VisualChild(tree.transform, "sapling1");
            VisualChild(tree.transform, "sapling2");
            // Gives children named treeround1 to treeround4 and treepine1 to treepine4, each with
            // an Animation and its own tree and stump visuals.
            for (int i = 1; i <= 4; i++)
                foreach (string kind in new[] { "treeround", "treepine" })
                {
                    var variant = Child(tree.transform, kind + i);
                    variant.AddComponent<Animation>();
                    VisualChild(variant.transform, "tree");
                    VisualChild(variant.transform, "stump");
                }
            for (int i = 1; i <= 3; i++) VisualChild(tree.transform, "burntstump" + i);
            Add<TreeFlora>(tree);
            // The one tree prefab goes to both the ChunkManager and the TerrainObjectManager.
            chunks.tree = terrain.treeObject = Asset(tree);

            var shrub = Prefab("Shrub", "Shrub");
            Box(shrub, new Vector3(0.2f, 0.2f, 0.2f)).isTrigger = true;
            for (int i = 1; i <= 3; i++) VisualChild(shrub.transform, "shrub" + i);
            var sh = Add<Shrub>(shrub);
            sh.shrubParticles = Particles("ShrubParticles");
            chunks.shrub = terrain.shrubObject = Asset(shrub);

            var fence = Prefab("Fence", "Fence");
            foreach (string part in new[] { "FENCE01", "FENCE03", "FENCE04" })
                VisualChild(Child(fence.transform, part).transform, "post");
            Add<Fence>(fence);
            chunks.fence = Asset(fence);

            var track = Prefab("Minetracks", "Minetracks");
            Visual(track);
            Add(track, typeof(Minetrack));
            chunks.minetracks = Asset(track);

            var scaffolding = Prefab("Scaffolding", "Scaffolding");
            VisualChild(scaffolding.transform, "scaffolding01");
            VisualChild(scaffolding.transform, "scaffolding02");
            Add<Scaffolding>(scaffolding);
            chunks.scaffolding = Asset(scaffolding);

            foreach (string crop in new[] { "Wheat", "Corn", "Pumpkin", "Potato", "Turnip", "Carrot", "Flax", "Cotton" })
            {
                // Each crop needs ChunkManager fields named full and half plus the crop name, such
                // as fullWheat and halfWheat. A missing field leaves GetField null, and the call
                // throws.
                typeof(ChunkManager).GetField("full" + crop).SetValue(chunks, Asset(MakeVisualPrefab(crop, "Crop")));
                typeof(ChunkManager).GetField("half" + crop).SetValue(chunks, Asset(MakeVisualPrefab("Half " + crop, "Crop")));
            }

            // The ground fire is kept in groundFire for arrows. The tree fire is the one marked as
            // vegetation fire.
            chunks.fireObj = groundFire = MakeFire("Fire", false);
            chunks.treeFireObj = MakeFire("TreeFire", true);
        }

        private static Transform Particles(string name)
        {
            var go = Prefab(name, "Particles");
            go.AddComponent<ParticleSystem>();
            return Asset(go);
        }

        private static Transform MakeFire(string name, bool vegetation)
        {
            var go = Prefab(name);
            go.AddComponent<ParticleSystem>();
            go.AddComponent<AudioSource>();
            var light = Child(go.transform, "Point light");
            light.AddComponent<Light>().range = 2;
            // A one-voxel trigger. The vegetationFire flag is set through Set, which also reaches
            // non-public fields.
            Box(go, Vector3.one * 0.2f).isTrigger = true;
            var fire = Add<Fire>(go);
            fire.fireDuration = 30;
            Set(fire, "vegetationFire", vegetation);
            return Asset(go);
        }

        /// <summary>
        /// Each call makes a new prefab. CraftingManager gets one, and every enemy made by
        /// MakeEnemy gets its own.
        /// </summary>
        private Transform MakeGoblinFire()
        {
            var go = Prefab("GoblinFire", "GoblinFire");
            VisualChild(go.transform, "Model");
            Child(go.transform, "Point light").AddComponent<Light>().range = 12;
            Child(go.transform, "FIRE").AddComponent<ParticleSystem>();
            go.AddComponent<AudioSource>();
            var b = Add<BuildStructure>(go);
            b.structureName = "Goblin Fire";
            b.fire = 5;
            b.health = 60;
            b.crafters = new[] { "Builder" };
            return Asset(go);
        }

        // ------------------------------------------------------------------------------------
        // Units: settlers, visitors, animals and enemies, and the models they wear

        /// <summary>A unit model: an Animation, the Head, and the bones found by path.</summary>
        private static Transform MakeModel(string name)
        {
            var go = Prefab(name);
            go.AddComponent<Animation>();
            VisualChild(go.transform, "Head");
            VisualChild(go.transform, "Body");
            var bip = Child(go.transform, "Bip01");
            var pelvis = Child(bip.transform, "Bip01 Pelvis");
            var spine = Child(pelvis.transform, "Bip01 Spine");
            // The neck is 0.25 above the spine, and the head and head nub each 0.05 higher, so the
            // nub sits 0.35 above the spine.
            var neck = Child(spine.transform, "Bip01 Neck", new Vector3(0, 0.25f, 0));
            var head = Child(neck.transform, "Bip01 Head", new Vector3(0, 0.05f, 0));
            Child(head.transform, "Bip01 HeadNub", new Vector3(0, 0.05f, 0));
            foreach (string side in new[] { "L", "R" })
            {
                var clavicle = Child(neck.transform, "Bip01 " + side + " Clavicle");
                var upper = Child(clavicle.transform, "Bip01 " + side + " UpperArm");
                var fore = Child(upper.transform, "Bip01 " + side + " Forearm");
                var hand = Child(fore.transform, "Bip01 " + side + " Hand");
                // Only the right hand gets the weapon1 child.
                if (side == "R") Child(hand.transform, "weapon1");
            }
            return Asset(go);
        }

        private void MakeEntityAssets(EntityAssetManager assets)
        {
            // Each public Transform field of EntityAssetManager whose name starts with "human"
            // gets a model named after the field.
            foreach (FieldInfo f in typeof(EntityAssetManager).GetFields().Where(f => f.FieldType == typeof(Transform) && f.Name.StartsWith("human")))
                f.SetValue(assets, MakeModel(f.Name));
            assets.sleepParticles = Particles("SleepParticles");
            assets.miningParticles = Particles("MiningParticles");
            assets.humanArrow = MakeArrow("HumanArrow", "arrow");
            assets.goblinArrow = MakeArrow("GoblinArrow", "arrow");
            assets.fireArrow = MakeArrow("FireArrow", "firearrow");
            // A second pass over the manager's fields. Fields set by the first pass or above are
            // skipped, so the models and particles stay.
            Inspector(assets); // images and sound effects: blank placeholders
        }

        private Transform MakeArrow(string name, string type)
        {
            var go = Prefab(name, "Arrow");
            Visual(go);
            // Bounds here are axis-aligned: a shot leaves 0.15 ahead of its shooter, and a box this
            // small clears the shooter's own box, however turned.
            Box(go, Vector3.one * 0.04f).isTrigger = true;
            go.AddComponent<Rigidbody>();
            var a = Add<Arrow>(go);
            a.type = type;
            // Each arrow prefab gets its own particles prefab, named after it.
            a.arrowSpeed = 4;
            a.damageModifier = 1;
            a.fireObj = groundFire;
            a.destroyBlockParticles = Particles(name + "Particles");
            return Asset(go);
        }

        private static GameObject UnitBody(string name, string tag)
        {
            var go = Prefab(name, tag);
            // Live units are on layer 10: BlockObstructed leaves it out, and clicks and the shots'
            // line of fire find them (a dead enemy moves to 11).
            go.layer = 10;
            // A box from the unit's place two blocks up: TaskSleep moves its centre into the bed
            // and puts it back at (0, 0.2, 0) at waking.
            var c = go.AddComponent<BoxCollider>();
            c.center = new Vector3(0, 0.2f, 0);
            // 0.1 wide, half a voxel, and 0.4 tall. With the centre at 0.2, it spans 0 to 0.4, two
            // blocks up from the unit's feet.
            c.size = new Vector3(0.1f, 0.4f, 0.1f);
            go.AddComponent<AudioSource>();
            return go;
        }

        private void MakeUnits(UnitManager units, Transform controller, EntityAssetManager assets)
        {
            // names.txt must have the sections male, female, surnames and pledge, or the lookup
            // throws.
            units.randomNames = data.names["male"].ToArray();
            units.randomNamesFemale = data.names["female"].ToArray();
            units.randomSurNames = data.names["surnames"].ToArray();
            units.randomPledgeNames = data.names["pledge"].ToArray();
            units.controllerObj = controller;

            var settler = UnitBody("HumanSettler", "ControllableUnit");
            var human = Add<HumanEntity>(settler);
            human.maxHP = 100;
            units.humanSettler = Asset(settler);

            var merchant = UnitBody("Merchant", "Merchant");
            var m = Add<HumanEntity>(merchant);
            // The merchant's hitpoints and fatigue are set here. The settler gets only maxHP.
            m.maxHP = 100;
            m.hitpoints = 100;
            m.fatigue = 1;
            units.merchant = Asset(merchant);
            units.merchantMule = Asset(MakeAnimal("Mule", "Mule", "mule"));

            units.chicken = Asset(MakeAnimal("Chicken", "Chicken", "chicken"));
            units.chicken2 = Asset(MakeAnimal("Chicken2", "Chicken", "chicken"));
            units.boar = new[] { Asset(MakeAnimal("Boar", "Boar", "boar")), Asset(MakeAnimal("Boar2", "Boar", "boar")) };
            units.sheep = new[] { Asset(MakeAnimal("Sheep", "Sheep", "sheep")), Asset(MakeAnimal("Sheep2", "Sheep", "sheep")) };
            units.cow = Asset(MakeAnimal("Cow", "Sheep", "sheep"));

            // Goblin i has 60 + 15i health and deals 8 + 2i damage, so goblin 0 has 60 and 8 and
            // goblin 6 has 150 and 20.
            units.goblinEnemies = Enumerable.Range(0, 7).Select(i => MakeEnemy("Goblin" + i, "Goblin", i, 60 + 15 * i, 8 + 2 * i)).ToArray();
            // Goblin variant 3 is the archer: it shoots arrows, now and then a fire arrow.
            Enemy archer = units.goblinEnemies[3].GetComponent<Enemy>();
            archer.arrowObj = MakeArrow("Goblin3Arrow", "arrow");
            archer.fireArrowObj = MakeArrow("Goblin3FireArrow", "arrowfire");
            // Variant index 0 with 160 health and 16 damage, marked as mounted.
            units.mountedGoblin = MakeEnemy("MountedGoblin", "Goblin", 0, 160, 16);
            units.mountedGoblin.GetComponent<Enemy>().mounted = true;
            // Skeletons have 50, 60 and 70 health and deal 8, 9 and 10 damage. Wolves below have
            // 50 and 70 and deal 7 and 9. Spiders have 40, 80 and 120 and deal 6, 9 and 12.
            units.skeletonEnemies = Enumerable.Range(0, 3).Select(i => MakeEnemy("Skeleton" + i, "Skeleton", i, 50 + 10 * i, 8 + i)).ToArray();
            units.necromancer = MakeEnemy("Necromancer", "Necromancer", 0, 200, 12);
            // The necromancer casts fireballs.
            units.necromancer.GetComponent<Enemy>().fireArrowObj = MakeArrow("Fireball", "fireball");
            // Its staff in the right hand glows (particles) while it raises the dead.
            var staff = VisualChild(units.necromancer.GetComponent<Enemy>().weaponBoneR, "Staff");
            staff.AddComponent<ParticleSystem>();
            // The combat log names an enemy's weapon from its Equipment.
            Add<Equipment>(staff).equipmentName = "Staff";
            units.necromancer.GetComponent<Enemy>().weaponR = staff.transform;
            units.wolfEnemies = Enumerable.Range(0, 2).Select(i => MakeEnemy("Wolf" + i, "Wolf", i, 50 + 20 * i, 7 + 2 * i)).ToArray();
            units.spiderEnemies = Enumerable.Range(0, 3).Select(i => MakeEnemy("Spider" + i, "Spider", i, 40 + 40 * i, 6 + 3 * i)).ToArray();

            var dest = Obj("Destination");
            Visual(dest).enabled = false;
            units.destination = dest.transform;
            // Units share the sleep particles prefab with the entity assets.
            units.sleepParticles = assets.sleepParticles;
        }

        private static GameObject MakeAnimal(string name, string tag, string kind)
        {
            var go = UnitBody(name, tag);
            go.AddComponent<Animation>();
            VisualChild(go.transform, "Model");
            var bone = Child(go.transform, "Bip01");
            var w = Add<WildFauna>(go);
            w.animalType = kind;
            w.topHeight = 4.7f;
            w.walkSpeed = 0.3f;
            w.chargeSpeed = 0.6f;
            w.moveFrequency = 5;
            // Fed: a herded animal loses 0.05 an hour, seeks a trough below 0.4 and dies below 0.1.
            w.hunger = 1f;
            w.mainBone = bone.transform;
            return go;
        }

        private Transform MakeEnemy(string name, string tag, int index, float health, float damage)
        {
            var go = UnitBody(name, tag);
            go.AddComponent<Animation>();
            go.AddComponent<Rigidbody>();
            VisualChild(go.transform, "Model");
            var bone = Child(go.transform, "Bip01");
            var e = Add<Enemy>(go);
            // Strips trailing digits 0 to 6, which are the indexes used here, so "Goblin3" becomes
            // "Goblin" and "Necromancer" stays as it is.
            e.unitName = name.TrimEnd('0', '1', '2', '3', '4', '5', '6');
            e.index = index;
            // Every enemy starts at full health.
            e.health = e.maxHealth = health;
            e.attackDamage = damage;
            e.attackRange = 0.25f;
            e.vision = 4;
            e.sneakiness = 1;
            e.walkSpeed = 0.35f;
            e.action = "idle";
            e.attackAnim = "attack";
            e.mainBone = bone.transform;
            // The hand bones sit directly under Bip01, not along an arm chain as in MakeModel.
            e.weaponBoneR = Child(bone.transform, "HandR").transform;
            e.weaponBoneL = Child(bone.transform, "HandL").transform;
            // Each enemy gets its own particle prefabs and its own goblin fire prefab.
            e.bloodParticles = Particles(name + "Blood");
            e.bloodExplosion = Particles(name + "BloodExplosion");
            e.raiseDeadParticles = Particles(name + "RaiseDead");
            e.goblinFireObj = MakeGoblinFire();
            return Asset(go);
        }

        // ------------------------------------------------------------------------------------
        // Designations

        private void MakeDesign(DesignManager design, ControlPlayer cp, Transform accessPoint)
        {
            design.accessPointObj = accessPoint;
            design.farmDesignation = Asset(FarmZone("FarmDesignation"));
            design.roadDesignation = Asset(Zone("RoadDesignation", typeof(RoadDesignation)));
            design.hallDesignation = Asset(Selector("HallDesignation", typeof(HallDesignation)));
            design.livestockDesignation = Asset(Zone("LivestockDesignation", typeof(LivestockDesignation)));
            // A guard point: its highlight (blue or red while being placed) and the mesh of its radius.
            var guard = Zone("GuardPointSelector", typeof(GuardPoint));
            VisualChild(guard.transform, "HIGHLIGHT");
            VisualChild(guard.transform, "CHUNKMESH");
            design.guardPointSelector = Asset(guard);
            design.patrolPointSelector = Asset(PatrolMarker("PatrolPointSelector"));
            design.debugGizmo = Asset(MakeVisualPrefab("DebugGizmo"));
            // Four scene objects, not assets, with hidden renderers. Each is put into the
            // DesignManager field of the same name.
            foreach (string name in new[] { "buildObject", "buildSelector", "mineObject", "roadObject" })
            {
                var go = Obj(name);
                Visual(go).enabled = false;
                typeof(DesignManager).GetField(name).SetValue(design, go.transform);
            }
            // Must match the chunk size of the world.
            design.chunkSizeX = 32;
            design.chunkSizeZ = 32;
        }

        // ------------------------------------------------------------------------------------
        // The GUI object

        private void MakeGUI(GUIManager gui, Transform controller)
        {
            gui.controllerObj = controller;
            var loading = Obj("Loading");
            // An empty text line for the loading display.
            loading.AddComponent<GUIText>().text = "";
            gui.loadingObj = loading.transform;

            // The start selector: a wagon follows the mouse until it is placed.
            var selector = Prefab("MapSelector");
            Visual(selector);
            var ss = Add<StartSelector>(selector);
            ss.voxelSize = 0.2f;
            // The first structure tagged "Wagon". If there is none, First throws.
            ss.wagonObject = buildObjects[data.structures.First(s => s.Get("tag") == "Wagon").slot];
            gui.mapSelector = Asset(selector);

            foreach (StructureEntry s in data.structures)
            {
                // A menu value X names the GUIManager list field indexesX, and the structure's
                // slot is added to it. The list already exists because Inspector gives List<int>
                // fields an empty list. An unknown menu leaves GetField null, and the call throws.
                string menu = s.Get("menu");
                if (menu == "") continue;
                ((List<int>)typeof(GUIManager).GetField("indexes" + menu).GetValue(gui)).Add(s.slot);
            }
            gui.indexesBuildMats = data.resources.Where(r => r.menu == "build").Select(r => r.index).ToList();
            // Resources 32 to 39.
            gui.indexesFarmingMats = Enumerable.Range(32, 8).ToList();

            gui.rawMatsSortType = Menu("raw");
            gui.buildMatsSortType = Menu("build");
            gui.craftSortType = Menu("craft");
            gui.toolsSortType = Menu("tools");
            gui.weaponsSortType = Menu("weapons");
            gui.armorSortType = Menu("armor");

            // Buy rows need four numeric cells and become a Vector4. Sell rows use two cells, with
            // z set to 0.
            gui.buyables = data.trade["buy"].Select(r => new Vector4(GameData.Float(r[0]), GameData.Float(r[1]), GameData.Float(r[2]), GameData.Float(r[3]))).ToList();
            gui.sellables = data.trade["sell"].Select(r => new Vector3(GameData.Float(r[0]), GameData.Float(r[1]), 0)).ToList();
            gui.thankYou = data.credits.ToArray();

            gui.chatBoxWidth = GameData.Int(data.settings["chatBoxWidth"]);
            gui.chatBoxHeight = GameData.Int(data.settings["chatBoxHeight"]);
            // The top bar's three buttons (Design, Structures, Resources), over which a click
            // does not reach the world.
            gui.topTotal = 3;
            // The top bar starts at y 32 and holds three buttons, each 240 by 24 with 16 between
            // them.
            gui.topStartY = 32;
            gui.topButtonWidth = 240;
            gui.topButtonHeight = 24;
            gui.topXSpacing = 16;
        }

        private int[] Menu(string menu)
        {
            // The resources whose menu column equals the given text, in resources.txt order.
            return data.resources.Where(r => r.menu == menu).Select(r => r.index).ToArray();
        }
    }
}
