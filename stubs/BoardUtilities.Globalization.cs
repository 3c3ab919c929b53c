// Stand-in for the BoardUtilities.Globalization namespace of the product's other assemblies, which are not here.
using System;

namespace BoardUtilities.Globalization
{
    public static class Localize
    {
        public static string Me(string text)
        {
            // No translation dictionary is loaded here: the text is its own translation.
            return text;
        }
    }
}
