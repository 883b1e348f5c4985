using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: registers the scenes and prefabs, loads the first scene (or the scene named on
    /// the command line, as the editor plays any scene), runs frames and prints what the screen
    /// shows.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Debug.quiet = true;
            Scenes.RegisterAll();
            Application.LoadLevel(args.Length > 0 ? args[0] : Scenes.First);
            Engine.RunFor(0.5f);
            Screen.Print();
            Engine.RunFor(2f);
            Screen.Print();
        }
    }
}
