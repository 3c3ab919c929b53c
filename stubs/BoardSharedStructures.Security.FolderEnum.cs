// Stand-in for the BoardSharedStructures.Security.FolderEnum namespace of the product's other assemblies, which are not here.
using System;

namespace BoardSharedStructures.Security.FolderEnum
{
    public enum FolderRight
    {
        None
    }
}
