/*
 * Places four walls just inside the main camera's view edges at start and records a viewport point
 * near the far corner as spaceSize.
 */
using UnityEngine;
using DG.Tweening;

public class WallScaler : MonoBehaviour
{
    [SerializeField] private Transform[] wall; // 0 = up; 1 = right; 2 = down; 3 = left
    
    void Start()
    {
        Camera cam = Camera.main;
        
        // Passing the camera height as viewport depth puts the points on the plane y = 0 only when
        // the camera looks straight down.
        float height = cam.transform.position.y;
        
        wall[0].transform.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.96f, height));
        wall[1].transform.position = cam.ViewportToWorldPoint(new Vector3(0.96f, 0.5f, height));
        wall[2].transform.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.04f, height));
        wall[3].transform.position = cam.ViewportToWorldPoint(new Vector3(0.04f, 0.5f, height));

        spaceSize = cam.ViewportToWorldPoint(new Vector3(0.95f, 0.95f, height));
    }

    public Vector3 spaceSize { get; private set; }
}
