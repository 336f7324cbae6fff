using UnityEngine;


namespace LFG_50
{
    /// <summary>
    /// Holds no behaviour of its own.
    /// </summary>
    public class DebugMenu : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        }
    }
}
