// Stand-in for the BoardSharedStructures.FastTrack namespace of the product's other assemblies, which are not here.
using System;

namespace BoardSharedStructures.FastTrack
{
    [Serializable]
    public class FastTrackConfiguration
    {
    }
}
