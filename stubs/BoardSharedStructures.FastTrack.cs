// Stand-in for the BoardSharedStructures.FastTrack namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;

namespace BoardSharedStructures.FastTrack
{
    [Serializable]
    public class FastTrackConfiguration
    {
        /// <summary>
        /// The cube the source's rows go to, and the entity each leading column names by code.
        /// </summary>
        public string CubeName { get; set; }
        public List<string> EntityNames { get; set; } = new List<string>();
    }
}
