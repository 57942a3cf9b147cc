/*
 * Runs the dust particles on the GPU: a compute shader with spawn, update and retrieval kernels
 * works on a fixed pool of 500000 particle slots, and an instanced material draws that same buffer
 * every frame. Awake creates and binds the buffers. Start finds the stats, attract points and
 * gutter, then starts a coroutine that reads back per-type vacuumed counts every half second,
 * credits them to the dust assets and raises collection events. Update passes frame time, the
 * particle limit and the attract points to the shader, then draws. SpawnDust uploads batches of
 * new particles, and OnDestroy releases the buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Utils;
using ComputeShaderUtility;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Logger = _Project.Scripts.Utils.Log;
using Random = UnityEngine.Random;

namespace _Project.Scripts.Dust
{
    public class DustShaderManager : MonoBehaviour
    {
        public Mesh mesh;
        public WorldInfo worldInfo;
        public DustManager dustManager;

        private AttractPointManager         attractPointManager;
        [Header("Shader Options")] 
        public ComputeShader     dustCompute;
        public Material          instancedMaterial; 
        private GameStats        gameStats;
        private GutterController gutterController;
        /// <summary>
        /// High-water mark of GameStats.MaxParticlesOnGround. It only grows, and it sets how many
        /// slots the update kernel processes and GetDustOnMap scans.
        /// </summary>
        private int              maxRecordedNumParticles;

        private ComputeBuffer particleBuffer;              // All particles, always 500K size
        private ComputeBuffer particlesToSpawnBuffer;      // Size equals particle spawn batch spawnSize
        private ComputeBuffer particlesVacuumedBuffer;     // Size equal to number of dust types
        private ComputeBuffer particlesVacuumedProcessedBuffer; // Size equal to number of dust types
        private ComputeBuffer argsBuffer;
        private ComputeBuffer attractPointBuffer;
        private ComputeBuffer debugBuffer;
        private ComputeBuffer debugBuffer2;

        /// <summary>
        /// These indices must match the kernel declaration order in dustCompute, and each buffer is
        /// bound only to the kernels listed when it is created.
        /// </summary>
        private const    int                  SpawnDustKernel = 0;
        private const    int                  UpdateDustKernel = 1;
        private const    int                  RetrievedDustKernel = 2;
        private const int MaxAttractPoints            = 128;
        /// <summary>
        /// 32 * 1024 = 32768 particles, which is both the capacity of particlesToSpawnBuffer and
        /// the most SpawnDust uploads per call.
        /// </summary>
        private const int MaxParticleSpawnPerInvocation = 32 * 1024;
        internal const int HardwareMaxNumParticles = 500000;

        /// <summary>
        /// Raised on each processed readback once for every dust type with a non-zero count,
        /// carrying the multiplied amount.
        /// </summary>
        public delegate void DustParticleCollected(DustSO dustType, double amount);
        public static event DustParticleCollected OnDustParticleCollected;
        
        /// <summary>
        /// Raised once for each processed readback, even when every count is zero, with the raw
        /// particle total and the multiplied total.
        /// </summary>
        public delegate void DustParticlesCollected(int amount, double withMultiplier);
        public static event DustParticlesCollected OnDustParticlesCollected;

        #region Structs

        private static readonly int ParticleBufferPropertyID = Shader.PropertyToID("particle_buffer");

        /// <summary>
        /// Its fields make up each element of the particle buffer that the kernels and the
        /// instanced material share.
        /// </summary>
        private struct Particle
        {
            public Vector2 position;
            public Vector2 velocity;
            public float  sizeMultiplier;
            public Vector4 color;
            public int     scriptableObjectIndex;
            public float   outlineEnabled;
        }

        private struct DebugStruct
        {
            public float   distance;
            public Vector2 x;
            public Vector2 x1;
            public override string ToString() =>
                $"distance: {distance}, x: {x.ToString()}, x1: {x1.ToString()}";
        }


        #endregion

        /// <summary>
        /// Keeps RetrieveDust from issuing a second readback while one is still pending; the
        /// readback callback writes it.
        /// </summary>
        private volatile bool asyncGPURequestCompleted = true; //set to true initially
        private void Awake()
        {
            InitializeBuffers();
        }

        private void InitializeBuffers()
        {
            // Each slot starts empty, with size 0 and type index -1, so GetDustOnMap counts
            // nothing as alive until particles are spawned.
            CreateStructuredBuffer<Particle>("particles", ref particleBuffer, HardwareMaxNumParticles,SpawnDustKernel,UpdateDustKernel)
                .SetData(Enumerable.Range(0, HardwareMaxNumParticles).Select(_ => new Particle
                {
                    position = Vector2.zero, velocity = Vector2.zero, sizeMultiplier = 0, color = Vector4.zero,
                    scriptableObjectIndex = -1,
                    outlineEnabled = GraphicsSettingsManager.ParticleOutline ? 1 : 0
                }).ToArray());
            
            // particle_types and both vacuumed-count buffers use DustTypesInGame.Count, which
            // gives one count slot per in-game dust type.
            dustCompute.SetInt("particle_types", dustManager.DustTypesInGame.Count);
            CreateStructuredBuffer<Particle>("particles_to_spawn", ref particlesToSpawnBuffer, MaxParticleSpawnPerInvocation, SpawnDustKernel);
            CreateStructuredBuffer<int>("particles_vacuumed", ref particlesVacuumedBuffer, dustManager.DustTypesInGame.Count,UpdateDustKernel,RetrievedDustKernel)
                .SetData(new int[dustManager.DustTypesInGame.Count]);
            CreateStructuredBuffer<int>("particles_vacuumed_processed", ref particlesVacuumedProcessedBuffer, dustManager.DustTypesInGame.Count,RetrievedDustKernel)
                .SetData(new int[dustManager.DustTypesInGame.Count]);
            
            CreateStructuredBuffer<AttractPoint>("attract_points", ref attractPointBuffer, MaxAttractPoints, UpdateDustKernel);
            
            dustCompute.SetVector("map_dimension", worldInfo.WorldDimension.ToVector2());
            dustCompute.SetInt("hardware_max_num_particles", HardwareMaxNumParticles);
            CreateArgsBuffer();
            // The material reads the same buffer that the kernels write, so drawing needs no copy
            // back to the CPU.
            instancedMaterial.SetBuffer(ParticleBufferPropertyID, particleBuffer);
        }

        private void Start()
        {
            gameStats               =   FindObjectOfType<GameStats>();
            attractPointManager            =   FindObjectOfType<AttractPointManager>();
            gutterController = FindObjectOfType<GutterController>();
            gutterController.OnGutterToggled += OnGutterToggled;
            // Called once directly so the shader's gutter flag matches the current state before
            // any toggle event arrives.
            OnGutterToggled(gutterController.IsEnabled);
            // Started only after gameStats is assigned, because the readback callback reads its
            // computed stats.
            StartCoroutine(nameof(RetrieveDust));
        }

        private void OnGutterToggled(bool gutterEnabled)
        {
            dustCompute.SetBool("gutter", gutterEnabled);
        }

        private void Update()
        {
            if (gameStats.MaxParticlesOnGround > maxRecordedNumParticles)
            {
                maxRecordedNumParticles = gameStats.MaxParticlesOnGround;
            }

            // Set each frame so that a change in the particle limit or frame time reaches the
            // update kernel dispatched just below.
            dustCompute.SetInt("game_max_num_particles", gameStats.MaxParticlesOnGround);
            dustCompute.SetFloat("delta_time", Time.deltaTime);
            UpdateAttractionPoints();

            // The instance count in argsBuffer covers every slot in the pool, so live and empty
            // slots are all submitted.
            Graphics.DrawMeshInstancedIndirect(mesh, 0, instancedMaterial, new Bounds(Vector3.zero, Vector2.one * 5), argsBuffer);
        }

        public Task<int> GetDustOnMap()
        {
            var tcs = new TaskCompletionSource<int>();
            // The task completes inside the readback callback, so awaiting it waits for the GPU
            // copy. Only the first maxRecordedNumParticles slots are scanned, and a slot counts as
            // alive when its size multiplier is above 0.
            AsyncGPUReadback.Request(particleBuffer, request =>
            {
                NativeArray<Particle> particlesArray = request.GetData<Particle>();
                int numParticlesAlive = particlesArray.GetSubArray(0, maxRecordedNumParticles)
                    .Count(particle => particle.sizeMultiplier > 0);
                tcs.SetResult(numParticlesAlive);
            });
            return tcs.Task;
        }

        public void SpawnDust(List<DustSpawnData> dustToSpawn, int points = -1)
        {
            // An empty list also returns here, because All is true when there are no elements.
            if (dustToSpawn.All(tuple => tuple.spawnAmount == 0)) return;
            // A total of 200 gives ceil(200/64) = 4, so Range(1, 5) picks 1 to 4 points. A total
            // of 1000 hits the cap of 6, giving 1 to 5 points, and a total of 10 always gives 1.
            int numSpawnPoints = points <= 0 ? Random.Range(1, Math.Min(6, 1 + (int)Math.Ceiling(dustToSpawn.Sum(data => data.spawnAmount) / 64d))) : points;
            var spawnPoints = Enumerable.Range(0, numSpawnPoints)
                .Select(_ => worldInfo.GetRandomPositionOnMap()).ToArray();
            // Each particle gets one of the shared spawn points, a random direction with a speed
            // from 0 to 5, the size from its type's computed stats, the fill colour with the
            // type's alpha, and its type's position in AllDustTypesOrdered, the same order
            // RetrieveDust uses to map counts back to types.
            var allParticles = dustToSpawn.SelectMany(tuple => Enumerable.Range(0, tuple.spawnAmount).Select(_ => new Particle
                    {
                        position = spawnPoints[Random.Range(0, numSpawnPoints)],
                        velocity = Random.insideUnitCircle * UnityEngine.Random.Range(0f, 5f),
                        sizeMultiplier = gameStats.ComputedDustStats[tuple.dustSO.dustTypeId].ParticleSize,
                        color = new UnityEngine.Color(
                            tuple.dustSO.fillColor.r,
                            tuple.dustSO.fillColor.g,
                            tuple.dustSO.fillColor.b,
                            tuple.dustSO.particleAlpha),
                        scriptableObjectIndex = DustManager.AllDustTypesOrdered.IndexOf(tuple.dustSO.dustTypeId),
                        outlineEnabled = GraphicsSettingsManager.ParticleOutline ? 1 : 0
                    })).ToArray();
            
            if (allParticles.Length > MaxParticleSpawnPerInvocation)
            {
                Logger.Error($"Trying to spawn more than {MaxParticleSpawnPerInvocation} particles in one invocation. This is not supported. Should never happen.");
            }
            
            // Only the first 32768 particles fit in the spawn buffer, so a larger batch is cut to
            // that length before upload.
            particlesToSpawnBuffer.SetData(allParticles[..Math.Min(allParticles.Length, MaxParticleSpawnPerInvocation)]);
            ComputeHelper.Dispatch(dustCompute, allParticles.Length, 1, 1, kernelIndex: SpawnDustKernel);
        }

        private IEnumerator RetrieveDust()
        {
            var waitForSeconds = new WaitForSeconds(0.5f);
            while (true)
            {
                if (!asyncGPURequestCompleted)
                {
                    yield return waitForSeconds;
                    continue;
                }
                // Cleared before the request; every way out of the callback sets it again, so a
                // failed or empty readback is simply asked for again next round.
                asyncGPURequestCompleted = false;
                AsyncGPUReadback.Request(particlesVacuumedBuffer, request =>
                {
                    if (request.hasError) { asyncGPURequestCompleted = true; return; }
                    var valArray = request.GetData<int>(); //alloc
                    if (valArray.Length == 0 || particlesVacuumedProcessedBuffer == null) { asyncGPURequestCompleted = true; return; }
                    // Count i belongs to AllDustTypesOrdered[i]. Zero counts are dropped, so only
                    // types that were actually vacuumed are credited.
                    List<(DustSO dustType, int amount)> particlesFromDust = valArray
                        .Select((amount, i) => (dustManager.GetDustSOById(
                            DustManager.AllDustTypesOrdered[i]), Amount: amount)).Where(tuple => tuple.Amount > 0)
                        .ToList();
                    int numParticlesTogether = 0;
                    double numParticlesTogetherWithMultiplier = 0;
                    foreach ((var dustType, int amount) in particlesFromDust)
                    {
                        
                        var ratio = gameStats.ComputedDustStats[dustType.dustTypeId].ParticlesVacuumedMultiplier;
                        // For example, 12 particles with a multiplier of 2.5 credit 30 stored
                        // particles and add 12 to the raw total and 30 to the multiplied total.
                        double credited = amount * ratio;
                        dustType.StoredParticles += credited;
                        OnDustParticleCollected?.Invoke(dustType, credited);
                        numParticlesTogether += amount;
                        numParticlesTogetherWithMultiplier += credited;

                    }
                    OnDustParticlesCollected?.Invoke(numParticlesTogether, numParticlesTogetherWithMultiplier);

                    // The credited counts go into the processed buffer, which is bound only to the
                    // retrieval kernel, and that kernel is then dispatched once.
                    particlesVacuumedProcessedBuffer.SetData<int>(valArray); //clear array after processing
                    ComputeHelper.Dispatch(dustCompute, 1, 1, 1, kernelIndex: RetrievedDustKernel);
                    asyncGPURequestCompleted = true;
                });
                yield return waitForSeconds;
            }
        }

        public void ClearDust()
        {
            particleBuffer.SetData(Enumerable.Range(0, HardwareMaxNumParticles).Select(_ => new Particle
            {
                position = Vector2.zero, velocity = Vector2.zero, sizeMultiplier = 0, color = Vector4.zero,
                scriptableObjectIndex = -1,
            }).ToArray());
        }

        private void CreateArgsBuffer()
        {
            // Standard indirect instanced-draw layout for submesh 0: index count per instance,
            // instance count, start index, base vertex and start instance.
            uint[] args = new uint[5] {
                mesh.GetIndexCount(0),
                HardwareMaxNumParticles,
                mesh.GetIndexStart(0),
                mesh.GetBaseVertex(0),
                0
            };
            argsBuffer = new ComputeBuffer(1, args.Length * sizeof(uint), ComputeBufferType.IndirectArguments);
            argsBuffer.SetData(args);
        }

        private void UpdateAttractionPoints()
        {
            var attractPoints = attractPointManager.GetAllAttractionPoints();
            attractPointBuffer.SetData(attractPoints);
            // The shader is told at most 128 points, which is the size of attractPointBuffer.
            dustCompute.SetInt("num_attract_points", Mathf.Min(attractPoints.Count, MaxAttractPoints));
            // One thread is dispatched per slot up to maxRecordedNumParticles, so slots beyond the
            // highest limit seen are not updated.
            ComputeHelper.Dispatch(dustCompute, maxRecordedNumParticles, 1, 1, kernelIndex: UpdateDustKernel);
        }

        private void ShaderDebug()
        {
            int[] debugArray = new int[dustManager.DustTypesInGame.Count];
            // GetData is a synchronous read that waits for the GPU before the counts are logged
            // comma-separated.
            particlesVacuumedBuffer.GetData(debugArray);
            var counts = debugArray.Where(f => true).Select(count => count.ToString()).ToArray();
            string joined = string.Join(", ", counts);
            if (joined.Length <= 0) return;
            Debug.Log($"{counts.Length.ToString()}  {joined}");
        }

        /// <summary>
        /// Creates the buffer through ComputeHelper, binds it under bufferName to each listed
        /// kernel, and returns it so that callers can chain SetData.
        /// </summary>
        private ComputeBuffer CreateStructuredBuffer<T>(string bufferName, ref ComputeBuffer computeBuffer,
            int count, params int[] kernels) where T : struct
        {
            ComputeHelper.CreateStructuredBuffer<T>(ref computeBuffer, count);
            foreach (int kernel in kernels)
            {
                dustCompute.SetBuffer(kernel, bufferName, computeBuffer);
            }
            return computeBuffer;
        }

        private void OnDestroy()
        {
            ComputeHelper.Release(particleBuffer, particlesToSpawnBuffer,
                particlesVacuumedBuffer,particlesVacuumedProcessedBuffer, argsBuffer, attractPointBuffer, debugBuffer, debugBuffer2);
        }
    }
}
