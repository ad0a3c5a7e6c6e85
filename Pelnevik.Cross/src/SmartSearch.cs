using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnevik.Cross
{
    public static class SmartSearch
    {
        /// <summary>
        /// True when every word of the query occurs in the text, ignoring case; an empty query
        /// matches every text.
        /// </summary>
        public static bool SmartMatch(string text, string query)
        {
            var words = (query ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return words.All(x => (text ?? "").Contains(x, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// The items whose text matches the query, ordered by that text.
        /// </summary>
        public static IEnumerable<T> SmartQuery<T>(IEnumerable<T> items, Func<T, string> text, string query)
        {
            return items.Where(x => SmartMatch(text(x), query)).OrderBy(text);
        }
    }
}
