// Stand-in for the BoardUtilities.Log namespace of the product's other assemblies, which are not here.
using System;

namespace BoardUtilities.Log
{
    [AttributeUsage(AttributeTargets.Method)]
    public class LogMethodAttribute : Attribute
    {
        public LogMethodAttribute()
        {
        }
    }
}
