using UnityEngine;

public class Earthquake {

    private float amplitude;

    /// <summary>
    /// Only the magnitude is kept, so a negative amplitude shakes the same as its positive value.
    /// </summary>
    public void Shake(float amplitude) {
        this.amplitude = Mathf.Abs(amplitude);
    }

    // Subtracts amplitude by value
    public bool Relax(float value) {
        if (amplitude > 0) {
            amplitude -= Mathf.Abs(value);
            if (amplitude < 0) {
                amplitude = 0;
            }
            return true;
        } else {
            amplitude = 0;
            return false;
        }
    }

    // Random camera offset scaled by the current amplitude; zero while the game is paused.
    public float GetShakeX() {
        // Random.value lies in [0,1], so the offset is always non-negative: the camera jitters
        // only right and up.
        return amplitude > 0 && Time.timeScale > 0 ? Random.value * amplitude : 0;
    }

    public float GetShakeY() {
        return amplitude > 0 && Time.timeScale > 0 ? Random.value * amplitude : 0;
    }
}
