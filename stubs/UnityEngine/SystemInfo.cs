// Stand-in for UnityEngine's SystemInfo: a machine that runs compute shaders (the GPU stand-in does).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsComputeShaders { get { return true; } }
        public static int graphicsShaderLevel { get { return 50; } }
    }
}
