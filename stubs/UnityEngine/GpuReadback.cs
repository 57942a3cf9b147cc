// Stand-in for UnityEngine.Rendering's AsyncGPUReadback: a request copies the ComputeBuffer at once (the GPU
// would copy it after the commands already issued, which here have all run) and calls back on the next frame,
// from the Update of a helper object the stand-in creates on demand (kept across scene loads).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        private readonly byte[] data;

        internal AsyncGPUReadbackRequest(byte[] data) => this.data = data;

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct =>
            new NativeArray<T>(MemoryMarshal.Cast<byte, T>(data).ToArray());
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback)
        {
            var request = new AsyncGPUReadbackRequest((byte[])src.bytes.Clone());
            GpuReadbackPump.Enqueue(request, callback);
            return request;
        }
    }

    /// <summary>
    /// Delivers readbacks one frame after their request: Update calls back the requests made in an earlier
    /// frame (or between frames), never one made in the frame that is running.
    /// </summary>
    internal class GpuReadbackPump : MonoBehaviour
    {
        private static GpuReadbackPump instance;
        private static readonly List<(int frame, AsyncGPUReadbackRequest request, Action<AsyncGPUReadbackRequest> callback)>
            pending = new();

        internal static void Enqueue(AsyncGPUReadbackRequest request, Action<AsyncGPUReadbackRequest> callback)
        {
            if (instance == null)
            {
                var go = new GameObject("AsyncGPUReadback");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GpuReadbackPump>();
            }
            pending.Add((Time.frameCount, request, callback));
        }

        private void Update()
        {
            var due = pending.FindAll(p => p.frame < Time.frameCount);
            pending.RemoveAll(p => p.frame < Time.frameCount);
            foreach (var (_, request, callback) in due)
            {
                try
                {
                    callback?.Invoke(request);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The world was torn down (Host.Reset): its requests have no one left to answer.
        private void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            pending.Clear();
        }
    }
}
