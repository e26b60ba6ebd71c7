/*
 * Turns a pattern with brace placeholders into a regular expression with named groups. It matches
 * that expression against the input and stores each placeholder name with its captured text.
 * Setting Pattern or Input rebuilds the entries, but only when both are non-empty.
 */
#region

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

#endregion

namespace SYTAREX.Services
{
    /// <summary>
    /// This class provides functionality to make
    /// a dictionary of "Keys / Values" from an input based on a pattern.
    /// {key1}Value1{key2}Value2
    /// Callable dir["key1"] -> "Value1"
    /// </summary>
    public class PatternMatcherDictionary : Dictionary<string, string>
    {
        private string _pattern;
        private string _input;
        public PatternMatcherDictionary(
            string pattern)
        {
            _pattern = pattern;
        }

        public PatternMatcherDictionary(
            string pattern,
            string input)
        {
            _pattern = pattern;
            _input = input;
            BuildKeyValuePairs();
        }

        public string Pattern 
        {
            get
            {
                return _pattern;
            }
            set
            {
                _pattern = value;
                BuildKeyValuePairs();
            }
        }

        public string Input 
        {
            get
            {
                return _input;
            }
            set
            {
                _input = value;
                BuildKeyValuePairs();
            }
        }

        private void BuildKeyValuePairs()
        {
            // Returns before Clear, so if either string is null or empty, the entries from an
            // earlier build stay in place.
            if (string.IsNullOrEmpty(_pattern) || string.IsNullOrEmpty(_input)) return;
            Clear();

            var keyList = new List<string>();
            // The capturing group makes Regex.Split keep each placeholder in its result, and the
            // lazy quantifier makes "{a}{b}" give two placeholders.
            const string firstPartPattern = "(\\{.+?})";
            var reg = new Regex(firstPartPattern);

            var secondPartPattern = string.Empty;
            // Example: "{name}-{id}" splits into "", "{name}", "-", "{id}", ""; the empty ends are
            // dropped below.
            var valuesNames = new List<string>(Regex.Split(_pattern, firstPartPattern));

            if (string.IsNullOrEmpty(valuesNames[0]))
            {
                valuesNames.RemoveAt(0);
            }

            var last = valuesNames.Count - 1;
            if (string.IsNullOrEmpty(valuesNames[last]))
            {
                valuesNames.RemoveAt(last);
            }

            foreach (var valuesName in valuesNames)
            {
                string tempValueName;
                if (reg.IsMatch(valuesName))
                {
                    tempValueName = valuesName.Substring(1, valuesName.Length - 2);

                    // The last element captures greedily and takes the rest of the input, while
                    // earlier ones stop at the next literal. The example builds
                    // "(?<name>.+?)-(?<id>.+)", so "abc-42" gives name "abc" and id "42".
                    if (valuesName == valuesNames.Last())
                    {
                        secondPartPattern += "(?<" + tempValueName + ">.+)";
                    }
                    else
                    {
                        secondPartPattern += "(?<" + tempValueName + ">.+?)";
                    }

                    keyList.Add(tempValueName);
                }
                else
                {
                    // Literal text is escaped so characters such as "." or "(" match themselves.
                    secondPartPattern += Regex.Escape(valuesName);
                }
            }

            // The expression is not anchored, so the first match anywhere is used; with no match
            // every key maps to an empty string.
            var mc = Regex.Match(_input, secondPartPattern);
            foreach (var keyName in keyList)
            {
                base[keyName] = mc.Groups[keyName].Value;
            }
        }
    }
}
