// Stand-in for the Unity engine: only the members the plug-in and the game's classes use.
namespace UnityEngine
{
    public class Object
    {
        public string name = "";
    }

    public class GameObject : Object { }

    // A count curve; the game samples it to decide how many objects spawn.
    public class AnimationCurve { }

    public static class Random
    {
        private static readonly System.Random Source = new();

        // max is exclusive, as in the engine's int overload.
        public static int Range(int min, int max) => Source.Next(min, max);
    }
}
