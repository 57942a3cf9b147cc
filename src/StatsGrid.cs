/*
 * Fills the stats grid from Statistics.GetAllItems by instantiating the statsItem prefab under
 * this object for each item. The prefab's own Text shows the title and its child named Value shows
 * GetValue() as a string. Awake calls AnalyticsManager.EnterStatsScreen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatsGrid : MonoBehaviour
{

    public GameObject statsItem;

    private readonly String ValueTextName = "Value";

    // Called by Unity on start
    void Awake()
    {
        AnalyticsManager.EnterStatsScreen();
    }

    // Called by Unity on start
    void Start()
    {
        foreach(Statistics.Stats item in Statistics.GetAllItems())
        {
            GameObject current = Instantiate(statsItem, transform);
            Text title = current.GetComponent<Text>();
            Text value = current.transform.Find(ValueTextName).GetComponent<Text>();

            title.text = item.title;
            value.text = item.GetValue().ToString();
        }
    }
}
