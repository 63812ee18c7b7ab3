// Stand-in for the force-field shader effect (Forcefield): keeps each hit; nothing renders.
using System.Collections.Generic;
using UnityEngine;

public class Forcefield : MonoBehaviour
{
    public List<Vector3> hitPoints = new List<Vector3>();
    public List<float> hitSizes = new List<float>();

    public void OnHit(Vector3 position, float size, float intensity)
    {
        hitPoints.Add(position);
        hitSizes.Add(size);
    }
}
