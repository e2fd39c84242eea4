// Stand-in for UnityEngine.Rendering: src only imports the namespace (GameController), so it holds one enum.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
