/// <summary>
/// Formats seconds as minutes and two-digit seconds, dropping the fraction and never wrapping into
/// hours; 125.7 gives "2:05" and 3725 gives "62:05".
/// </summary>
public class TimeUtils {

    public static string GetFormattedMinSecTime(float time) {
        var intTime = (int) time;
        var min = intTime / 60;
        var sec = intTime - min * 60;

        return string.Format(sec < 10 ? "{0}:0{1}" : "{0}:{1}", min, sec);
    }
}
