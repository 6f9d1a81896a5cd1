/*
 * Parses property paths into a tree that tells serialization which members and collection items to
 * fetch. Each node is keyed by a path's first token, and the remaining tokens are grouped into a
 * child hint. A trailing "?" marks a token optional, and "[]" stands for collection items; readers
 * walk the tree with GetHint and GetItemHint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriNex.Remoting.Server
{
    public class FetchingHint
    {
        /// <summary>
        /// A token is a word or "[]", either with an optional "?"; dots are skipped, so
        /// "Orders[].Customer?.Name" gives Orders, [], Customer?, Name.
        /// </summary>
        private static readonly Regex regex = new Regex(@"\w+\??|\[\]\??");

        private readonly IEnumerable<string> paths;
        private readonly Dictionary<string, FetchingHint> hints;

        public FetchingHint()
            : this(new string[0])
        {
        }

        public FetchingHint(IEnumerable<string> paths)
        {
            this.paths = paths;
            // Paths sharing a first token share one child built from their rests: "A" and "A.B"
            // give key A with child path "B".
            this.hints =
                paths
                .GroupBy(path => First(path), (first, ps) => new { Key = first, Hint = new FetchingHint(ps.Select(p => Rest(p)).Where(rest => rest != null).ToList()) })
                .ToDictionary(pair => pair.Key, pair => pair.Hint);
        }

        public IEnumerable<string> PropertyNames
        {
            get
            {
                // Optional and item keys are left out: keys Orders, [] and Customer? yield only
                // Orders.
                return hints.Keys.Where(p => p != "[]" && !p.EndsWith("?")).ToArray();
            }
        }

        public bool ShouldEnumerateItems
        {
            get
            {
                return hints.Keys.Contains("[]");
            }
        }

        public void Append(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                string first = First(path);
                string rest = Rest(path);

                if (hints.ContainsKey(first))
                {
                    if (rest != null)
                        hints[first].Append(new[] { rest });
                }
                else
                {
                    if (rest != null)
                        hints.Add(first, new FetchingHint(new[] { rest }));
                    else
                        hints.Add(first, new FetchingHint());
                }
            }
        }

        public FetchingHint GetHint(string propertyName)
        {
            if (hints.ContainsKey(propertyName))
            {
                // A leaf child returns null, so a hint comes back only when there is more to
                // fetch; the exact name wins over "name?".
                if (hints[propertyName].hints.Count == 0)
                    return null;
                else
                    return hints[propertyName];
            }
            else if (hints.ContainsKey(propertyName + "?"))
            {
                if (hints[propertyName + "?"].hints.Count == 0)
                    return null;
                else
                    return hints[propertyName + "?"];
            }
            else
                return null;
        }

        public FetchingHint GetItemHint()
        {
            // Unlike GetHint, an item key with no further tokens still returns its empty hint.
            if (hints.ContainsKey("[]"))
                return hints["[]"];
            else if (hints.ContainsKey("[]?"))
                return hints["[]?"];
            else
                return null;
        }

        public IEnumerable<string> ToPaths()
        {
            // Returns the constructor's paths only; Append changes the tree but not this sequence.
            return paths;
        }

        private static string First(string path)
        {
            // A path with no token makes the indexer throw ArgumentOutOfRangeException.
            return regex.Matches(path)[0].Value;
        }

        private static string Rest(string path)
        {
            // Keeps the text from the second token on, so "A.B.C" gives "B.C".
            if (regex.Matches(path).Count > 1)
                return path.Substring(regex.Matches(path)[1].Index);
            else
                return null;
        }
    }
}
