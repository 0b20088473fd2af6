// The game data in data/: plain text tables and blocks that the scene builder reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Host
{
    /// <summary>One resource line of resources.txt, with its equipment line if it is gear.</summary>
    public class ResourceEntry
    {
        /// <summary>
        /// The resource's slot number. Scene uses it as the index into its 150-slot prefab array
        /// and as the key that links equipment.txt rows.
        /// </summary>
        public int index;
        public string name;
        public int worth;
        public float mass;
        public int storage;
        public string menu;
        /// <summary>
        /// Read with GameData.List, so a "-" column gives an empty array.
        /// </summary>
        public string[] crafters;
        public string[] workshops;
        public float craftTime;
        public int amount;
        public int difficulty;
        /// <summary>
        /// The two recipe arrays are filled from the same parsed pairs, so they always have the
        /// same length and entry i of each describes one ingredient.
        /// </summary>
        public int[] recipeTypes;
        public int[] recipeAmounts;
        public float[] equipment; // type, damageMod, damageReduction, range, chanceToBreak; null if not gear
    }

    /// <summary>
    /// One row of blocks.txt. The resource field holds a resource index, which Scene uses to choose
    /// the block that a building material places.
    /// </summary>
    public class BlockEntry
    {
        public int id;
        public string name;
        public int blockHealth;
        public float flamability;
        public int resource;
    }

    /// <summary>One [slot] block of structures.txt: key = value lines.</summary>
    public class StructureEntry
    {
        public int slot;
        public string name;
        public Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The fallback is returned only when the key is absent. A key written with an empty value
        /// returns "" and not the fallback.
        /// </summary>
        public string Get(string key, string fallback = "")
        {
            return values.TryGetValue(key, out string v) ? v : fallback;
        }
    }

    public class KeyEntry
    {
        public int slot;
        public string action;
        public string key;
        public string modifier;
    }

    /// <summary>
    /// All tables are read once, in the constructor. Each file must exist and parse, or the
    /// constructor throws and no GameData is made.
    /// </summary>
    public class GameData
    {
        public readonly string dir;
        public readonly List<ResourceEntry> resources = new List<ResourceEntry>();
        public readonly List<BlockEntry> blocks = new List<BlockEntry>();
        public readonly List<StructureEntry> structures = new List<StructureEntry>();
        public readonly Dictionary<string, int[]> itemLists = new Dictionary<string, int[]>();
        public readonly Dictionary<string, List<string>> names;
        public readonly List<KeyEntry> keys = new List<KeyEntry>();
        public readonly Dictionary<string, List<string[]>> trade;
        public readonly List<string> credits;
        public readonly Dictionary<string, string> settings;

        public GameData(string dir)
        {
            this.dir = dir;
            // The first column is the resource index and the other columns become the float array,
            // in column order. A repeated index makes ToDictionary throw.
            var equipment = Table("equipment.txt").ToDictionary(r => Int(r[0]), r => r.Skip(1).Select(Float).ToArray());
            foreach (string[] r in Table("resources.txt"))
            {
                var e = new ResourceEntry
                {
                    index = Int(r[0]), name = r[1], worth = Int(r[2]), mass = Float(r[3]), storage = Int(r[4]), menu = r[5],
                    crafters = List(r[6]), workshops = List(r[7]), craftTime = Float(r[8]), amount = Int(r[9]), difficulty = Int(r[10]),
                };
                // "-" means no ingredients. Otherwise the column holds comma-separated type:amount
                // pairs, so "3:2,7:1" gives types {3, 7} and amounts {2, 1}.
                var recipe = r[11] == "-" ? new string[0][] : r[11].Split(',').Select(p => p.Split(':')).ToArray();
                e.recipeTypes = recipe.Select(p => Int(p[0])).ToArray();
                e.recipeAmounts = recipe.Select(p => Int(p[1])).ToArray();
                // A resource with no equipment row keeps a null equipment array, and that null is
                // what marks it as not being gear.
                equipment.TryGetValue(e.index, out e.equipment);
                resources.Add(e);
            }
            foreach (string[] r in Table("blocks.txt"))
                blocks.Add(new BlockEntry { id = Int(r[0]), name = r[1], blockHealth = Int(r[2]), flamability = Float(r[3]), resource = Int(r[4]) });
            foreach (string[] r in Table("keys.txt"))
                keys.Add(new KeyEntry { slot = Int(r[0]), action = r[1], key = r[2], modifier = r[3] });
            // Each value is a list of numbers separated by spaces. If a name appears twice in the
            // file, the later line wins.
            foreach (var pair in Assignments("itemlists.txt"))
                itemLists[pair.Key] = Ints(pair.Value);
            settings = Assignments("settings.txt");
            names = Sections("names.txt").ToDictionary(s => s.Key, s => s.Value);
            // Each line of a section is split on '|' and its cells are trimmed, in the same way as
            // a Table row.
            trade = Sections("trade.txt").ToDictionary(s => s.Key, s => s.Value.Select(l => l.Split('|').Select(c => c.Trim()).ToArray()).ToList());
            credits = Lines("credits.txt").ToList();

            // A "[slot] name" line opens a new entry, and each key = value line after it goes into
            // that entry. For example, "[4] Wagon" gives slot 4 with the name "Wagon". A value
            // line that comes before any header finds current still null and throws.
            StructureEntry current = null;
            foreach (string line in Lines("structures.txt"))
            {
                if (line.StartsWith("["))
                {
                    int close = line.IndexOf(']');
                    current = new StructureEntry { slot = Int(line.Substring(1, close - 1)), name = line.Substring(close + 1).Trim() };
                    structures.Add(current);
                }
                else
                {
                    int eq = line.IndexOf('=');
                    // The key and the value are trimmed. A repeated key overwrites the earlier
                    // one. A line with no '=' gives an IndexOf of -1, and Substring then throws.
                    current.values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        // Lines without comments and blank lines.
        private IEnumerable<string> Lines(string file)
        {
            // Reads lazily, with the path relative to dir. Each line is trimmed before the tests,
            // so an indented "#" line is also skipped. A '#' later in a line is kept as text.
            foreach (string raw in File.ReadAllLines(Path.Combine(dir, file)))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                yield return line;
            }
        }

        private IEnumerable<string[]> Table(string file)
        {
            // Each row is split on '|' and its cells are trimmed, so "3 | Stone | 5" gives {"3",
            // "Stone", "5"}.
            return Lines(file).Select(l => l.Split('|').Select(c => c.Trim()).ToArray());
        }

        private Dictionary<string, string> Assignments(string file)
        {
            var result = new Dictionary<string, string>();
            foreach (string line in Lines(file))
            {
                // The split is at the first '=', so a value may itself contain '='. When a key
                // repeats, the later line wins.
                int eq = line.IndexOf('=');
                result[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return result;
        }

        private List<KeyValuePair<string, List<string>>> Sections(string file)
        {
            var result = new List<KeyValuePair<string, List<string>>>();
            foreach (string line in Lines(file))
            {
                // Trim removes the brackets, so "[male]" opens the section "male". A line before
                // the first header indexes result[-1] and throws. Duplicate names survive here,
                // but the ToDictionary calls in the constructor throw on them.
                if (line.StartsWith("[")) result.Add(new KeyValuePair<string, List<string>>(line.Trim('[', ']'), new List<string>()));
                else result[result.Count - 1].Value.Add(line);
            }
            return result;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same whatever the machine's locale is.
        /// </summary>
        public static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
        public static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        /// <summary>
        /// Runs of spaces are dropped, so "1  2 3" gives {1, 2, 3} and an empty string gives an
        /// empty array.
        /// </summary>
        public static int[] Ints(string s) { return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Int).ToArray(); }
        /// <summary>
        /// Only "-" means an empty list. An empty string gives one empty entry, {""}.
        /// </summary>
        public static string[] List(string s) { return s == "-" ? new string[0] : s.Split(',').Select(p => p.Trim()).ToArray(); }
    }
}
