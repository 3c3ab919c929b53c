/*
 * Resolves text to an element of one entity's element list, trying index first, then code, then
 * description. It remembers each lookup by its exact text, including lookups that found nothing.
 */
using System.Collections.Generic;
using System.Linq;
using BoardSharedStructures;

namespace BoardServerInterface
{
    internal class AngryBoardElementsCache
    {
        private readonly Dictionary<string, Element> _cache = new Dictionary<string, Element>();

        internal AngryBoardElementsCache(ElementsResponse elementsResponse)
        {
            ElementsResponse = elementsResponse;
        }

        public ElementsResponse ElementsResponse { get; private set; }

        /// <summary>
        /// Example: "12" parses, so it first looks for Idx 12; if there is none, it falls back to
        /// Code "12" and then Description "12". A null result is cached as well, so the same
        /// unknown text returns null again without rescanning.
        /// </summary>
        internal Element FindElement(string text)
        {
            if (_cache.ContainsKey(text))
            {
                return _cache[text];
            }

            Element element = null;
            int idx;
            if (int.TryParse(text, out idx))
            {
                element = ElementsResponse.Elements.FirstOrDefault(x => x.Idx == idx);
            }
            if (element == null)
            {
                element = ElementsResponse.Elements.FirstOrDefault(x => x.Code == text) ??
                          ElementsResponse.Elements.FirstOrDefault(x => x.Description == text);
            }

            _cache[text] = element;
            return element;
        }
    }
}
