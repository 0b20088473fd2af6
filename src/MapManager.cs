using UnityEngine;
using LibNoise.Unity;

/// <summary>
/// The world map of the new-game screens: a square grid of MapData tiles drawn from noise. While
/// the map is shown and controlMap is set, a left click on it that is not over the GUI picks the
/// tile under the mouse into GUIManager.selectedBlock.
/// </summary>
public class MapManager : AManager<MapManager>
{
    // Tiles per side.
    public int mapSize = 64;
    public MapData[,] mapData;

    public bool controlMap;
    public bool showMap;
    public bool view3D;
    // Screen fractions with the origin bottom left, as Input.mousePosition has it.
    public Rect mapRect;

    // Height fraction under which a tile is water.
    private const float seaLevel = 0.4f;

    public void CreateWorldMap()
    {
        GradientNoise gen = new GradientNoise(Random.Range(0, 1000000), QualityMode.Medium);
        float[,] heights = new float[mapSize, mapSize];
        for (int x = 0; x < mapSize; x++)
        {
            for (int z = 0; z < mapSize; z++)
            {
                heights[x, z] = gen.Sample01(NoiseType.Perlin, x / 16f + 0.5f, z / 16f + 0.5f, 5);
            }
        }

        mapData = new MapData[mapSize, mapSize];
        for (int x = 0; x < mapSize; x++)
        {
            for (int z = 0; z < mapSize; z++)
            {
                MapData tile = new MapData();
                tile.land = heights[x, z] >= seaLevel;
                float altitude = 0f;
                if (!tile.land)
                {
                    tile.biome = "Marine";
                    tile.typography = 3;
                }
                else
                {
                    altitude = (heights[x, z] - seaLevel) / (1f - seaLevel);
                    if (altitude < 0.2f)
                        tile.typography = 0;
                    else if (altitude < 0.45f)
                        tile.typography = 1;
                    else
                        tile.typography = 2;

                    float moisture = gen.Sample01(NoiseType.Perlin, x / 12f + 100f, z / 12f + 100f, 4);
                    float cold = gen.Sample01(NoiseType.Perlin, x / 24f + 200f, z / 24f + 200f, 3);
                    if (altitude >= 0.6f)
                        tile.biome = "Mountains";
                    else if (cold > 0.75f)
                        tile.biome = "Tundra";
                    else if (moisture < 0.25f)
                        tile.biome = "Desert";
                    else if (moisture > 0.7f && altitude < 0.2f)
                        tile.biome = "Swamp";
                    else if (moisture > 0.5f)
                        tile.biome = "Forest";
                    else
                        tile.biome = "Grassland";

                    tile.coast = (x > 0 && heights[x - 1, z] < seaLevel) || (x < mapSize - 1 && heights[x + 1, z] < seaLevel)
                        || (z > 0 && heights[x, z - 1] < seaLevel) || (z < mapSize - 1 && heights[x, z + 1] < seaLevel);
                    tile.river = Mathf.Abs(gen.Fractal(NoiseType.Perlin, x / 10f + 300f, z / 10f + 300f, 3)) < 0.02f;
                }
                // Confirm divides y by 32 for the world's mountain setting.
                tile.position = new Vector3(x, altitude * 32f, z);

                float t = gen.Sample01(NoiseType.Perlin, x / 8f + 400f, z / 8f + 400f, 3);
                if (tile.biome == "Forest")
                    tile.trees = 0.6f + 0.4f * t;
                else if (tile.biome == "Swamp")
                    tile.trees = 0.4f + 0.3f * t;
                else if (tile.biome == "Grassland")
                    tile.trees = 0.1f + 0.35f * t;
                else if (tile.biome == "Tundra" || tile.biome == "Mountains")
                    tile.trees = 0.05f + 0.3f * t;
                else if (tile.biome == "Desert")
                    tile.trees = 0.08f * t;

                // Higher ground holds more ore.
                float rich = 0.5f + 0.5f * altitude;
                tile.mine_tin = rich * gen.Sample01(NoiseType.Perlin, x / 8f + 500f, z / 8f + 500f, 3);
                tile.mine_copper = rich * gen.Sample01(NoiseType.Perlin, x / 8f + 600f, z / 8f + 600f, 3);
                tile.mine_iron = rich * gen.Sample01(NoiseType.Perlin, x / 8f + 700f, z / 8f + 700f, 3);
                tile.mine_coal = rich * gen.Sample01(NoiseType.Perlin, x / 8f + 800f, z / 8f + 800f, 3);

                // Land animals live only in Grassland and Forest, as the panel lists them.
                if (tile.biome == "Grassland" || tile.biome == "Forest")
                {
                    tile.animals_sheep = gen.Sample01(NoiseType.Perlin, x / 8f + 900f, z / 8f + 900f, 3) * (tile.biome == "Grassland" ? 1f : 0.6f);
                    tile.animals_boar = gen.Sample01(NoiseType.Perlin, x / 8f + 1000f, z / 8f + 1000f, 3) * (tile.biome == "Forest" ? 1f : 0.6f);
                    tile.animals_chicken = gen.Sample01(NoiseType.Perlin, x / 8f + 1100f, z / 8f + 1100f, 3);
                }
                mapData[x, z] = tile;
            }
        }
    }

    /// <summary>
    /// Shows the map in the given fractions of the screen; control lets clicks pick tiles.
    /// </summary>
    public void ShowMap(float x, float y, float width, float height, bool control)
    {
        mapRect = new Rect(x, y, width, height);
        showMap = true;
        controlMap = control;
    }

    public void HideMap()
    {
        showMap = false;
        controlMap = false;
    }

    public void View2D()
    {
        view3D = false;
    }

    public void View3D()
    {
        view3D = true;
    }

    public void Free()
    {
        HideMap();
        mapData = null;
    }

    void Update()
    {
        if (showMap && controlMap && mapData != null && Input.GetMouseButtonDown(0) && !AManager<GUIManager>.getInstance().mouseInGUI)
        {
            MapData tile = GetTile(Input.mousePosition);
            if (tile != null)
            {
                AManager<GUIManager>.getInstance().selectedBlock = tile;
            }
        }
    }

    /// <summary>
    /// The tile under a screen point (pixels, origin bottom left), or null outside the map.
    /// </summary>
    public MapData GetTile(Vector3 screenPosition)
    {
        Rect area = new Rect(mapRect.x * Screen.width, mapRect.y * Screen.height, mapRect.width * Screen.width, mapRect.height * Screen.height);
        if (!area.Contains(new Vector2(screenPosition.x, screenPosition.y)))
        {
            return null;
        }
        int x = Mathf.Min(mapSize - 1, (int)((screenPosition.x - area.x) / area.width * mapSize));
        int z = Mathf.Min(mapSize - 1, (int)((screenPosition.y - area.y) / area.height * mapSize));
        return mapData[x, z];
    }
}
