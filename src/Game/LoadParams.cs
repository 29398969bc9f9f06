/*
 * Static holder for a map id, which starts at 0.
 */
using UnityEngine;

namespace Game
{
    public static class LoadParams
    {
        public static int MapId = 0;
    }
}
