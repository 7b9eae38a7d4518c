using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Club.Saves
{
    /// <summary>
    /// The one save file, save.json under Application.persistentDataPath: the JsonProperty fields
    /// of each registered owner, keyed "Type name n" (its type, its object's name and n, the first
    /// number free among the live owners of that type and name).
    /// </summary>
    public static class Save
    {
        static List<Saver> savers = new List<Saver>();
        static JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        static string file => Path.Combine(Application.persistentDataPath, "save.json");

        public class Saver
        {
            internal Object owner;
            internal string key;

            public Saver(Object owner)
            {
                savers.RemoveAll(x => x.owner == null);
                this.owner = owner;
                int n = 0;
                while (savers.Exists(x => x.key == $"{owner.GetType().Name} {owner.name} {n}"))
                {
                    n++;
                }
                key = $"{owner.GetType().Name} {owner.name} {n}";
                savers.Add(this);
            }
        }

        public static void Load()
        {
            if (!File.Exists(file))
            {
                return;
            }
            JObject data = JObject.Parse(File.ReadAllText(file));
            foreach (Saver s in savers.Where(x => x.owner != null && data[x.key] != null))
            {
                json.Populate(data[s.key].CreateReader(), s.owner);
            }
        }

        public static void Write()
        {
            var data = new JObject();
            foreach (Saver s in savers.Where(x => x.owner != null))
            {
                data[s.key] = JObject.FromObject(s.owner, json);
            }
            File.WriteAllText(file, data.ToString());
        }
    }
}
