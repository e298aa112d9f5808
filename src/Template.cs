using UnityEngine;

namespace EVVOTIA
{
    /// <summary>
    /// Empty MonoBehaviour with no behaviour of its own.
    /// </summary>
    public class Template : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
