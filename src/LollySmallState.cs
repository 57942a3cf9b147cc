/// <summary>
/// Three states of the small Lolly: normal, looking and fed up.
/// </summary>
public enum LollySmallState {
    NORMAL,
    LOOK,
    FEDUP
}
