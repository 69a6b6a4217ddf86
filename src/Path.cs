using System;
using System.Collections.Generic;
using UnityEngine;

public class Path : MonoBehaviour
{
    public List<Transform> pathPoints;
    public List<float> distances = new List<float>();
    // Start is called before the first frame update
    void Start()
    {
        float distance = 0f;
        // Distances are summed from the end backwards, so after Reverse entry i is the remaining
        // length from point i to the end; e.g. 3 points 2 units apart give [4, 2, 0].
        distances.Add(distance);
        for (int i = pathPoints.Count - 1; i > 0; i--) {
            distance += Vector3.Distance(pathPoints[i].transform.position, pathPoints[i - 1].transform.position);
            distances.Add(distance);
        }
        distances.Reverse();
    }
}
