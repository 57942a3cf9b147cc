// Stand-in for UnityEngine's GPU compute API (ComputeShader, ComputeBuffer, Graphics.DrawMeshInstancedIndirect,
// Shader.PropertyToID, Material.SetBuffer). There is no GPU here: a buffer is a block of bytes in memory, and
// ComputeShader.Dispatch runs the CPU version of the idle game's dust kernels (GpuDustKernels.cs), which stands
// in for the GPU and for the game's missing dust compute shader. Drawing does nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
    public enum ComputeBufferType
    {
        Default = 0,
        IndirectArguments = 256
    }

    /// <summary>A GPU buffer of <c>count</c> elements of <c>stride</c> bytes, kept as bytes in memory.</summary>
    public class ComputeBuffer
    {
        internal byte[] bytes;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            if (count <= 0 || stride <= 0)
                throw new ArgumentException($"ComputeBuffer count ({count}) and stride ({stride}) must be positive");
            this.count = count;
            this.stride = stride;
            bytes = new byte[count * stride];
        }

        public int count { get; }
        public int stride { get; }

        public bool IsValid() => bytes != null;

        public void Release() => bytes = null;

        /// <summary>Copies the array's elements to the start of the buffer.</summary>
        public void SetData(Array data)
        {
            int size = data.Length * Marshal.SizeOf(data.GetType().GetElementType());
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), Bytes(size), 0, size);
            }
            finally
            {
                handle.Free();
            }
        }

        public void SetData<T>(List<T> data) where T : struct =>
            MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(data)).CopyTo(Bytes(data.Count * Marshal.SizeOf<T>()));

        public void SetData<T>(NativeArray<T> data) where T : struct =>
            MemoryMarshal.AsBytes(data.AsSpan()).CopyTo(Bytes(data.Length * Marshal.SizeOf<T>()));

        /// <summary>Copies the start of the buffer into the array.</summary>
        public void GetData(Array data)
        {
            int size = data.Length * Marshal.SizeOf(data.GetType().GetElementType());
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(Bytes(size), 0, handle.AddrOfPinnedObject(), size);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>The buffer's whole contents seen as elements of T (for the kernels).</summary>
        internal Span<T> As<T>() where T : struct => MemoryMarshal.Cast<byte, T>(Bytes(bytes?.Length ?? 0).AsSpan());

        private byte[] Bytes(int size)
        {
            if (bytes == null)
                throw new InvalidOperationException("The ComputeBuffer was released");
            if (size > bytes.Length)
                throw new ArgumentException($"{size} bytes do not fit in a ComputeBuffer of {count} x {stride} bytes");
            return bytes;
        }
    }

    /// <summary>
    /// A compute shader: buffers bound per kernel and values set by name, then Dispatch. Its kernels are the
    /// idle game's three dust kernels (0 spawn, 1 update, 2 retrieved), run on the CPU by GpuDustKernels.
    /// </summary>
    public class ComputeShader : Object
    {
        private readonly Dictionary<(int kernel, string name), ComputeBuffer> buffers = new();
        private readonly Dictionary<string, int> ints = new();
        private readonly Dictionary<string, float> floats = new();
        private readonly Dictionary<string, Vector4> vectors = new();

        /// <summary>An asset: Resources.Load gives it (Unity has no public constructor either).</summary>
        internal ComputeShader() { }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            GpuDustKernels.CheckKernel(kernelIndex);
            buffers[(kernelIndex, name)] = buffer;
        }

        public void SetInt(string name, int val) => ints[name] = val;
        public void SetFloat(string name, float val) => floats[name] = val;
        public void SetBool(string name, bool val) => ints[name] = val ? 1 : 0;
        public void SetVector(string name, Vector4 val) => vectors[name] = val;

        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z)
        {
            GpuDustKernels.CheckKernel(kernelIndex);
            x = GpuDustKernels.ThreadGroupSize;
            y = 1;
            z = 1;
        }

        /// <summary>Runs the kernel once for each of threadGroupsX x ThreadGroupSize threads.</summary>
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            GpuDustKernels.CheckKernel(kernelIndex);
            if (threadGroupsX <= 0 || threadGroupsY <= 0 || threadGroupsZ <= 0) return;
            GpuDustKernels.Run(this, kernelIndex, threadGroupsX * GpuDustKernels.ThreadGroupSize);
        }

        // Unset values read as zero, as uninitialised shader constants do.
        internal int GetInt(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        internal float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        internal Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;

        internal ComputeBuffer GetBuffer(int kernelIndex, string name) =>
            buffers.TryGetValue((kernelIndex, name), out var buffer) && buffer.IsValid()
                ? buffer
                : throw new InvalidOperationException($"Compute kernel {kernelIndex}: no valid buffer bound to \"{name}\"");
    }

    public static class Graphics
    {
        /// <summary>Draws nothing: there is no screen.</summary>
        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds,
            ComputeBuffer bufferWithArgs)
        {
        }
    }

    public partial class Shader
    {
        private static readonly Dictionary<string, int> propertyIds = new();

        /// <summary>One id per property name, the same every time for the same name.</summary>
        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                if (!propertyIds.TryGetValue(name, out int id))
                    propertyIds[name] = id = propertyIds.Count + 1;
                return id;
            }
        }
    }

    public partial class Material
    {
        private readonly Dictionary<int, ComputeBuffer> computeBuffers = new();

        public void SetBuffer(int nameID, ComputeBuffer value) => computeBuffers[nameID] = value;
    }
}
