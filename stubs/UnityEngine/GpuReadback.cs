// Stand-in for UnityEngine.Rendering's AsyncGPUReadback: a request copies the ComputeBuffer at once (the GPU
// would copy it after the commands already issued, which here have all run) and calls back on the next frame,
// from the Update of the stand-ins' hidden services object (Networking.ServiceRunner, kept across scene loads).
using System;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Networking;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        private readonly byte[] data;

        internal AsyncGPUReadbackRequest(byte[] data) => this.data = data;

        /// <summary>A request here always copies its buffer, so only an empty (default) request has failed.</summary>
        public bool hasError => data == null;

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct =>
            new NativeArray<T>(MemoryMarshal.Cast<byte, T>(data).ToArray());
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback)
        {
            var request = new AsyncGPUReadbackRequest((byte[])src.bytes.Clone());
            ServiceRunner.AfterThisFrame(() => callback?.Invoke(request));
            return request;
        }
    }
}
