using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: registers the scenes and prefabs, loads the first scene, runs frames and prints
    /// what the screen shows.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Debug.quiet = true;
            Scenes.RegisterAll();
            Application.LoadLevel(Scenes.First);
            Engine.RunFor(0.5f);
            Screen.Print();
            Engine.RunFor(2f);
            Screen.Print();
        }
    }
}
