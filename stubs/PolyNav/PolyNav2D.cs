// Stand-in for the PolyNav2D navigation asset: generating the map is only counted.
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    public int mapsGenerated;

    public void GenerateMap(bool generateMaster = true)
    {
        mapsGenerated++;
    }
}
