// Stand-in for the ComputeShaderUtility helper library's ComputeHelper (only Channel.cs of that library is in
// the repository): the three members the idle game calls, over the ComputeShader/ComputeBuffer stand-ins.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ComputeShaderUtility
{
    public static class ComputeHelper
    {
        /// <summary>Dispatches enough thread groups of the kernel to cover the given numbers of iterations.</summary>
        public static void Dispatch(ComputeShader cs, int numIterationsX, int numIterationsY = 1, int numIterationsZ = 1,
            int kernelIndex = 0)
        {
            cs.GetKernelThreadGroupSizes(kernelIndex, out uint x, out uint y, out uint z);
            cs.Dispatch(kernelIndex, Groups(numIterationsX, x), Groups(numIterationsY, y), Groups(numIterationsZ, z));
        }

        /// <summary>Replaces the buffer with a new one of count elements of T.</summary>
        public static void CreateStructuredBuffer<T>(ref ComputeBuffer buffer, int count) where T : struct
        {
            buffer?.Release();
            buffer = new ComputeBuffer(count, Unsafe.SizeOf<T>());
        }

        /// <summary>Releases every buffer given; null ones are skipped.</summary>
        public static void Release(params ComputeBuffer[] buffers)
        {
            foreach (var buffer in buffers)
                buffer?.Release();
        }

        private static int Groups(int iterations, uint groupSize) => (int)((iterations + groupSize - 1) / groupSize);
    }
}
