/*
 * AVA tuning values: AVAManager reads AVACount and the attraction fields, and AVAScript reads
 * Scale, Speed and RotationSpeed.
 */
namespace _Project.Scripts.Logic
{
    public struct AVAStats
    {
        public int AVACount;
        public float Scale;
        public float Speed;
        public float RotationSpeed;
        public float AttractionAxisLength;
        public int AttractionAxisGranularity;
        public float AttractionRadius;
        public float AttractionForce;
        public float AttractionAngle;
    }
}
