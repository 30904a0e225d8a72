using UnityEngine;

namespace TerraScape.Animations
{
    public class SunMovement : MonoBehaviour
    {
        [SerializeField] private float degreePerSecond = 1f;
        [SerializeField] private bool sunMovement;

        // Start is called before the first frame update
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            if (sunMovement)
            {
                float rotateAmount = degreePerSecond * Time.deltaTime;
                transform.Rotate(0, rotateAmount, 0, Space.World);
            }
        }
    }
}
