// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and UnityEngine.AsyncOperation (engine); scenes are host-registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        public static void Register(int index, Action builder) => builders[index] = builder;

        public static void LoadScene(int index) => Engine.LoadScene(index);

        public static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation();
            // Only records this request, unlike Unity, which starts loading; another call replaces
            // it.
            Engine.pendingLoad = (index, op);
            return op;
        }
    }
}
