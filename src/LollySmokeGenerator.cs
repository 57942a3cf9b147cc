/*
 * Spawns smoke clouds at this transform, mirrored when its x scale is negative. Clouds come every
 * 0.2 to 0.7 s at random, or every 0.05 s in turbo mode.
 */
using UnityEngine;

public class LollySmokeGenerator : MonoBehaviour {

    public GameObject smokeCloud;
    public bool turboMode;

    private float period;
    private float timeline;

    void Start()
    {
        // period is still 0 here, so the first Update spawns a cloud at once.
        timeline = period;
    }

    void Update()
    {

        timeline += Time.deltaTime;

        if (timeline >= period)
        {
            var cloud = Instantiate(smokeCloud, transform.position, transform.rotation).GetComponent<LollySmokeCloud>();

            cloud.leftSided = transform.localScale.x < 0;

            timeline = 0;

            if (turboMode)
            {
                period = 0.05f;
            }
            else
            {
                period = 0.2f + Random.value*0.5f;
            }
        }
    }
}
