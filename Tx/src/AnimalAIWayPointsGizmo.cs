/*
 * Draws a small translucent cyan sphere at this object's position in the editor's Scene view.
 */
using UnityEngine;

public class AnimalAIWayPointsGizmo : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 1, 1, 0.8F);
        Gizmos.DrawSphere(transform.position, 0.085f);
    }
}
