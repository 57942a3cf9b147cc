/// <summary>
/// Adds nothing of its own; all its behaviour comes from SelfDestroyable.
/// </summary>
public class WhiteFlash : SelfDestroyable
{
}
