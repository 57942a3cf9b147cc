/*
 * Lists four color channels and a fifth Zero entry as enum values.
 */
namespace ComputeShaderUtility
{
    public enum Channel
    {
        Red,
        Green,
        Blue,
        Alpha,
        Zero
    }
}
