/*
 * World entity with empty Start and Update methods, adding no behavior of its own.
 */
using UnityEngine;

namespace LFG_50
{
    public class Star : WorldEntity
    {
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
