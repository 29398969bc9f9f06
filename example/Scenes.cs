// The scenes the editor would hold: each is a JSON prefab in Resources/Scenes (from example/Scenes) whose
// children become the scene's root objects, blank placeholders with only what the scripts read.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Scenes
    {
        public const string Boot = "Boot";

        public static void Register()
        {
            foreach (var name in new[] { Boot, "Tutorial_scene", "Menu_scene", "ExampleScene", "ExampleScene2" })
                Register(name, name);
            // One scene per map of the map list, laid out for its mode.
            foreach (var map in Resources.Load<Data.MapList>("MapList").maps)
                Register(map.Scene, map.Type.ToString());
        }

        static void Register(string scene, string file)
        {
            SceneManager.Register(scene, () =>
            {
                var prefab = Resources.Load<GameObject>("Scenes/" + file).transform;
                for (int i = 0; i < prefab.childCount; i++)
                    Object.Instantiate(prefab.GetChild(i).gameObject).name = prefab.GetChild(i).name;
            });
        }
    }
}
