// Stand-in for the GPU and for the idle game's missing dust compute shader: the CPU version of the three
// kernels DustShaderManager dispatches (0 spawn, 1 update, 2 retrieved), over the buffers and values bound on
// the ComputeShader by name. The attraction follows the game's own CPU version of it for the welcome screen's
// lumps (WelcomeDustLumpComponent): damping, sample points along the attraction axis, radius, cone, pull.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    internal static class GpuDustKernels
    {
        /// <summary>numthreads of every kernel; the spawner rounds its batches to it.</summary>
        internal const int ThreadGroupSize = 16;

        private const int SpawnKernel = 0, UpdateKernel = 1, RetrievedKernel = 2;

        // As the welcome screen's lumps: speed loses 5 x delta_time of itself each step and is capped at 50.
        private const float Damping = 5f;
        private const float MaxVelocity = 50f;

        /// <summary>DustShaderManager.Particle, field for field.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Particle
        {
            public float x, y;
            public float vx, vy;
            public float size; // sizeMultiplier: 0 means the slot is free
            public float r, g, b, a;
            public int type;   // scriptableObjectIndex: slot in particles_vacuumed
            public float outline;
        }

        /// <summary>Dust.AttractPoint, field for field. forward is a point: position + the facing direction.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AttractPoint
        {
            public float x, y;
            public float forwardX, forwardY;
            public float axisX, axisY;
            public float axisLength;
            public int granularity;
            public float radius;
            public float force;
            public float angle; // degrees either side of the facing direction
            public int enabled;
        }

        internal static void CheckKernel(int kernel)
        {
            if (kernel < SpawnKernel || kernel > RetrievedKernel)
                throw new ArgumentOutOfRangeException(nameof(kernel), $"The dust compute shader has no kernel {kernel}");
        }

        internal static void Run(ComputeShader cs, int kernel, int threads)
        {
            switch (kernel)
            {
                case SpawnKernel: Spawn(cs, threads); break;
                case UpdateKernel: Update(cs, threads); break;
                case RetrievedKernel: Retrieved(cs, threads); break;
            }
        }

        /// <summary>Each thread's particle of particles_to_spawn goes into the next free slot below game_max_num_particles.</summary>
        private static void Spawn(ComputeShader cs, int threads)
        {
            var toSpawn = cs.GetBuffer(SpawnKernel, "particles_to_spawn").As<Particle>();
            var particles = cs.GetBuffer(SpawnKernel, "particles").As<Particle>();
            int slots = Math.Min(cs.GetInt("game_max_num_particles"), particles.Length);
            int slot = 0;
            for (int id = 0; id < Math.Min(threads, toSpawn.Length); id++)
            {
                if (toSpawn[id].size <= 0) continue;
                while (slot < slots && particles[slot].size > 0) slot++;
                if (slot >= slots) return;
                particles[slot] = toSpawn[id];
            }
        }

        /// <summary>
        /// Moves each live particle; enabled attract points pull it, and one reaching a point (within half its
        /// attraction axis of its position) is vacuumed: freed and counted in particles_vacuumed[its type]. A particle leaving the map is vacuumed
        /// too when gutter is set, otherwise it stops at the map's edge.
        /// </summary>
        private static void Update(ComputeShader cs, int threads)
        {
            var particles = cs.GetBuffer(UpdateKernel, "particles").As<Particle>();
            var points = cs.GetBuffer(UpdateKernel, "attract_points").As<AttractPoint>();
            var vacuumed = cs.GetBuffer(UpdateKernel, "particles_vacuumed").As<int>();
            int numPoints = Math.Clamp(cs.GetInt("num_attract_points"), 0, points.Length);
            float dt = cs.GetFloat("delta_time");
            var map = cs.GetVector("map_dimension");
            float halfWidth = map.x / 2, halfHeight = map.y / 2;
            bool gutter = cs.GetInt("gutter") != 0;

            for (int id = 0; id < Math.Min(threads, particles.Length); id++)
            {
                ref var p = ref particles[id];
                if (p.size <= 0) continue;

                p.vx -= p.vx * dt * Damping;
                p.vy -= p.vy * dt * Damping;
                for (int i = 0; i < numPoints; i++)
                    if (points[i].enabled == 1 && points[i].force > 0)
                        Pull(ref p, points[i], dt);
                float speed = MathF.Sqrt(p.vx * p.vx + p.vy * p.vy);
                if (speed > MaxVelocity)
                {
                    p.vx *= MaxVelocity / speed;
                    p.vy *= MaxVelocity / speed;
                }

                float fromX = p.x, fromY = p.y;
                p.x += p.vx * dt;
                p.y += p.vy * dt;

                // Reached: this step passed within the nozzle's half width (half the attraction axis) of the point.
                bool reached = false;
                for (int i = 0; i < numPoints && !reached; i++)
                    reached = points[i].enabled == 1 && DistanceToSegment(points[i].x, points[i].y, fromX, fromY, p.x, p.y)
                        <= p.size + points[i].axisLength / 2;
                bool offMap = !(MathF.Abs(p.x) < halfWidth && MathF.Abs(p.y) < halfHeight);

                if (reached || offMap && gutter)
                {
                    if (p.type >= 0 && p.type < vacuumed.Length) vacuumed[p.type]++;
                    p.size = 0;
                }
                else if (offMap)
                {
                    if (MathF.Abs(p.x) >= halfWidth) { p.x = Math.Clamp(p.x, -halfWidth, halfWidth); p.vx = 0; }
                    if (MathF.Abs(p.y) >= halfHeight) { p.y = Math.Clamp(p.y, -halfHeight, halfHeight); p.vy = 0; }
                }
            }
        }

        /// <summary>
        /// The first of the point's sample points along its axis (centre first, then alternating sides outward)
        /// that has the particle within its radius and angle pulls it toward the point's position, harder the
        /// nearer it is.
        /// </summary>
        private static void Pull(ref Particle p, AttractPoint point, float dt)
        {
            float axisLength = MathF.Sqrt(point.axisX * point.axisX + point.axisY * point.axisY);
            float axisX = axisLength > 0 ? point.axisX / axisLength : 0, axisY = axisLength > 0 ? point.axisY / axisLength : 0;
            float step = point.axisLength / (point.granularity - 1);
            bool even = point.granularity % 2 == 0;
            float evenOffset = even ? step / 2 : 0;

            for (int i = 0; i < point.granularity; i++)
            {
                float along;
                if (i == 0 && !even) along = 0;
                else if (i % 2 == 0 == even) along = -(evenOffset + MathF.Ceiling(i / 2f) * step);
                else along = evenOffset + MathF.Ceiling((i - 1) / 2f) * step;

                float sampleX = point.x + axisX * along, sampleY = point.y + axisY * along;
                float toSampleX = sampleX - p.x, toSampleY = sampleY - p.y;
                float distanceSquared = toSampleX * toSampleX + toSampleY * toSampleY;
                if (distanceSquared > point.radius * point.radius) continue;
                // forward - position is the facing direction, the same at every sample point
                if (Angle(point.forwardX - point.x, point.forwardY - point.y, -toSampleX, -toSampleY) > point.angle) continue;

                float distance = MathF.Sqrt(distanceSquared);
                float toCentreX = point.x - p.x, toCentreY = point.y - p.y;
                float toCentre = MathF.Sqrt(toCentreX * toCentreX + toCentreY * toCentreY);
                float factor = 1f - distance / point.radius;
                // the direction to the centre at unit length, as the C# side's pull
                float pull = toCentre > 0 ? dt * point.force * 0.5f * factor / toCentre : 0;
                p.vx += toCentreX * pull;
                p.vy += toCentreY * pull;
                return;
            }
        }

        /// <summary>Unsigned angle in degrees between two vectors, 0 if either is zero.</summary>
        private static float Angle(float ax, float ay, float bx, float by)
        {
            float lengths = MathF.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by));
            if (lengths < 1e-15f) return 0;
            return MathF.Acos(Math.Clamp((ax * bx + ay * by) / lengths, -1f, 1f)) * (180f / MathF.PI);
        }

        private static float DistanceToSegment(float px, float py, float ax, float ay, float bx, float by)
        {
            float abx = bx - ax, aby = by - ay;
            float lengthSquared = abx * abx + aby * aby;
            float t = lengthSquared > 0 ? Math.Clamp(((px - ax) * abx + (py - ay) * aby) / lengthSquared, 0f, 1f) : 0;
            float dx = ax + abx * t - px, dy = ay + aby * t - py;
            return MathF.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>particles_vacuumed[i] -= particles_vacuumed_processed[i] for each dust type.</summary>
        private static void Retrieved(ComputeShader cs, int threads)
        {
            var vacuumed = cs.GetBuffer(RetrievedKernel, "particles_vacuumed").As<int>();
            var processed = cs.GetBuffer(RetrievedKernel, "particles_vacuumed_processed").As<int>();
            int types = Math.Min(Math.Min(threads, cs.GetInt("particle_types")), Math.Min(vacuumed.Length, processed.Length));
            for (int i = 0; i < types; i++)
                vacuumed[i] -= processed[i];
        }
    }
}
