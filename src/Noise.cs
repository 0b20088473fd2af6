using UnityEngine;
using LibNoise.Unity;

/// <summary>
/// Builds the maps a new world is made from: height (texture), river sand, trees, dirt, stone and
/// the river channel. Every map is worldSize * chunkSize pixels on x and z, and ChunkManager reads
/// each pixel's grayscale. Heights run 0..1 over (worldSizeY - 10) layers; on coast and river maps
/// ground below 0.15 lies under water.
/// </summary>
public class Noise : MonoBehaviour
{
    public Texture2D texture;
    public Texture2D riverSand;
    public Texture2D treeMap;
    public Texture2D dirtMap;
    public Texture2D stoneMap;
    public Texture2D rivers;

    // Shape of the mountain layer and smoothness of the gradient noise.
    public NoiseType noiseType = NoiseType.RiggedMultifractal;
    public QualityMode quality = QualityMode.Medium;
    public int octaves = 6;
    // Drawn from Random on every NewMap, so a seeded Random repeats the maps.
    public int seed;

    /// <summary>
    /// mountains and trees are 0..1. A coast lowers one side of the map under the water line, and
    /// a river cuts a channel across it with sand along the banks.
    /// </summary>
    public void NewMap(float mountains, float trees, bool river, bool coast)
    {
        WorldManager world = GetComponent<WorldManager>();
        int width = world.worldSizeX * world.chunkSizeX;
        int depth = world.worldSizeZ * world.chunkSizeZ;

        seed = Random.Range(0, 1000000);
        GradientNoise gen = new GradientNoise(seed, quality);

        texture = new Texture2D(width, depth);
        riverSand = new Texture2D(width, depth);
        treeMap = new Texture2D(width, depth);
        dirtMap = new Texture2D(width, depth);
        stoneMap = new Texture2D(width, depth);
        rivers = new Texture2D(width, depth);

        // Side 0 is x = 0, 1 is x = max, 2 is z = 0, 3 is z = max. A river on a coast map runs
        // towards the sea.
        int coastSide = Random.Range(0, 4);
        int riverAxis = coast ? coastSide / 2 : Random.Range(0, 2);
        float riverHalf = Mathf.Max(2f, Mathf.Max(width, depth) * 0.025f);

        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < depth; z++)
            {
                // Ground never falls below 0.2 by itself; mountains add up to 0.6 of rougher noise.
                float height = 0.2f + 0.15f * gen.Sample01(NoiseType.Perlin, x / 64f, z / 64f, octaves)
                    + mountains * 0.6f * gen.Sample01(noiseType, x / 48f + 100f, z / 48f + 100f, octaves);

                if (coast)
                {
                    float d;
                    if (coastSide == 0) d = x / (float)width;
                    else if (coastSide == 1) d = 1f - (x + 1) / (float)width;
                    else if (coastSide == 2) d = z / (float)depth;
                    else d = 1f - (z + 1) / (float)depth;
                    float land = Mathf.Clamp((d - 0.12f + 0.06f * gen.Fractal(NoiseType.Perlin, x / 32f + 200f, z / 32f + 200f, 3)) / 0.2f, 0f, 1f);
                    height = 0.05f + (height - 0.05f) * land;
                }

                float channel = 0f;
                float sand = 0f;
                if (river)
                {
                    float along = riverAxis == 0 ? x : z;
                    float across = riverAxis == 0 ? z : x;
                    float span = riverAxis == 0 ? depth : width;
                    float centre = span * (0.5f + 0.2f * gen.Fractal(NoiseType.Perlin, along / 64f + 300f, 0.5f, 3));
                    float dist = Mathf.Abs(across - centre);
                    float bank = Mathf.Clamp((dist - riverHalf) / (riverHalf * 2f), 0f, 1f);
                    height = 0.1f + (height - 0.1f) * bank;
                    channel = dist < riverHalf ? 1f : 0f;
                    sand = Mathf.Clamp(1f - (dist - riverHalf) / 4f, 0f, 1f);
                }

                // High ground is stone, low ground only in rare outcrops.
                float stone = Mathf.Clamp(0.5f + (height - 0.35f) * 2f + 0.4f * gen.Fractal(NoiseType.Perlin, x / 20f + 400f, z / 20f + 400f, 4), 0f, 1f);
                float dirt = gen.Sample01(NoiseType.Billow, x / 24f + 500f, z / 24f + 500f, 4);
                float tree = Mathf.Clamp(2f * trees * gen.Sample01(NoiseType.Perlin, x / 32f + 600f, z / 32f + 600f, 4), 0f, 1f);

                texture.SetPixel(x, z, new Color(height, height, height));
                riverSand.SetPixel(x, z, new Color(sand, sand, sand));
                treeMap.SetPixel(x, z, new Color(tree, tree, tree));
                dirtMap.SetPixel(x, z, new Color(dirt, dirt, dirt));
                stoneMap.SetPixel(x, z, new Color(stone, stone, stone));
                rivers.SetPixel(x, z, new Color(channel, channel, channel));
            }
        }

        texture.Apply();
        riverSand.Apply();
        treeMap.Apply();
        dirtMap.Apply();
        stoneMap.Apply();
        rivers.Apply();
    }

    /// <summary>
    /// Lets the maps go once the world has been built from them.
    /// </summary>
    public void Free()
    {
        texture = null;
        riverSand = null;
        treeMap = null;
        dirtMap = null;
        stoneMap = null;
        rivers = null;
    }
}

/// <summary>
/// Seeded 2D gradient noise and its fractal sums, used for the world maps and the world map tiles.
/// </summary>
public class GradientNoise
{
    private int[] perm = new int[512];
    private QualityMode quality;

    public GradientNoise(int seed, QualityMode quality)
    {
        this.quality = quality;
        System.Random random = new System.Random(seed);
        for (int i = 0; i < 256; i++)
        {
            perm[i] = i;
        }
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int t = perm[i];
            perm[i] = perm[j];
            perm[j] = t;
        }
        for (int i = 0; i < 256; i++)
        {
            perm[i + 256] = perm[i];
        }
    }

    /// <summary>
    /// One octave, about -0.7..0.7 (mean size 0.2), and 0 on every lattice point.
    /// </summary>
    public float Gradient(float x, float y)
    {
        int x0 = Mathf.FloorToInt(x);
        int y0 = Mathf.FloorToInt(y);
        float fx = x - x0;
        float fy = y - y0;
        x0 &= 255;
        y0 &= 255;
        float u = Curve(fx);
        float v = Curve(fy);
        float n00 = Dot(perm[perm[x0] + y0], fx, fy);
        float n10 = Dot(perm[perm[x0 + 1] + y0], fx - 1f, fy);
        float n01 = Dot(perm[perm[x0] + y0 + 1], fx, fy - 1f);
        float n11 = Dot(perm[perm[x0 + 1] + y0 + 1], fx - 1f, fy - 1f);
        float a = n00 + (n10 - n00) * u;
        float b = n01 + (n11 - n01) * u;
        return a + (b - a) * v;
    }

    /// <summary>
    /// Octaves of halving amplitude and doubling frequency, about -1..1. Billow folds each octave
    /// into rounded lumps, RiggedMultifractal into sharp ridges; other types sum plain octaves.
    /// </summary>
    public float Fractal(NoiseType type, float x, float y, int octaves)
    {
        float sum = 0f;
        float total = 0f;
        float amplitude = 1f;
        for (int i = 0; i < octaves; i++)
        {
            float n = Gradient(x, y);
            if (type == NoiseType.Billow)
            {
                n = 4f * Mathf.Abs(n) - 1f;
            }
            else if (type == NoiseType.RiggedMultifractal)
            {
                n = Mathf.Clamp(1f - 2f * Mathf.Abs(n), 0f, 1f);
                n = 2f * n * n - 1f;
            }
            sum += n * amplitude;
            total += amplitude;
            amplitude *= 0.5f;
            x = x * 2f + 0.31f;
            y = y * 2f + 0.17f;
        }
        return sum / total;
    }

    /// <summary>
    /// Fractal stretched into 0..1.
    /// </summary>
    public float Sample01(NoiseType type, float x, float y, int octaves)
    {
        return Mathf.Clamp(0.5f + Fractal(type, x, y, octaves), 0f, 1f);
    }

    private float Curve(float t)
    {
        if (quality == QualityMode.Low)
        {
            return t;
        }
        if (quality == QualityMode.Medium)
        {
            return t * t * (3f - 2f * t);
        }
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    private static float Dot(int hash, float x, float y)
    {
        switch (hash & 7)
        {
            case 0: return x + y;
            case 1: return -x + y;
            case 2: return x - y;
            case 3: return -x - y;
            case 4: return x;
            case 5: return -x;
            case 6: return y;
            default: return -y;
        }
    }
}
