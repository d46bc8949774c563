/*
 * Component that holds one public Vector3 and no behaviour.
 */
using UnityEngine;

public class ItemPosition : MonoBehaviour
{
    public Vector3 position;
}
