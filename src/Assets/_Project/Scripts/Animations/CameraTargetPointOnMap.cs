/*
 * Every 1/updatesPerSecond seconds, casts a ray up to 500 units along this object's forward axis.
 * On a hit, it moves the assigned target to the hit point flattened onto y = 0, plus an offset,
 * and turns it to match this object's yaw.
 */
using UnityEngine;
using TerraScape.Utilities;

namespace TerraScape.Animations
{
    public class CameraTargetPointOnMap : MonoBehaviour
    {
        [SerializeField] GameObject planarReflectionObject;

        Vector3 point = Vector3.zero;
        [SerializeField] Vector3 targetObjectOffset = Vector3.zero;
        [SerializeField] float updatesPerSecond = 1;
        float timer = 0;

        void Start()
        {
        }
        void Update()
        {
            timer += Time.deltaTime;
            // With updatesPerSecond 4 this runs every 0.25 seconds. The timer is reset to zero
            // rather than reduced, so leftover frame time is dropped.
            if (timer >= (1f / updatesPerSecond))
            {
                UpdateTargetTransform(planarReflectionObject);
                timer = 0;
            }
        }

        void UpdateTargetTransform(GameObject target)
        {
            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, 500))
            {
                if (target != null)
                {
                    point = hit.point;
                    point.y = 0; //plane is on y0

                    target.transform.position = point + targetObjectOffset;
                    target.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                }
            }
        }
    }
}
