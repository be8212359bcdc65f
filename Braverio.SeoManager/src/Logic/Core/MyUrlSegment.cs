using System;
using System.Text;
using System.Text.RegularExpressions;
using EPiServer.Data.Dynamic;
using EPiServer.Web;
using EPiServer.Core;
using EPiServer.Globalization;

namespace Braverio.SeoManager.Logic.Core
{
    public class MyUrlSegment
    {
        /// <summary>
        /// Matches one character at a time outside letters, digits and - _ ~ . $, so dollar signs
        /// are kept and a slash is replaced like any other invalid character.
        /// </summary>
        private static readonly Regex regexFindInvalidUrlChars = new Regex(@"[^A-Za-z0-9\-_~\.\$]{1}", RegexOptions.Compiled);
        private static readonly Regex regexInvalidSegmentNames = new Regex(UrlSegment.InvalidSegmentNames, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Generates an URL friendly segment with replacement characterss for illegal URL entries as well as
        /// a mechanism to remove trailing periods (which cause issues on IIS servers).
        /// </summary>
        /// <param name="segment">takes a string which is then checked for illegal URL names and illegal chars</param>
        /// <returns>and returns a string replaced</returns>
        public static string GetUrlFriendlySegment(string segment)
        {
            // The reserved-name check runs on the already replaced text, so it tests what will
            // actually appear in the address.
            string str = ReplaceIllegalNames(ReplaceIllegalChars(segment));
            // An input made only of dots ends up as an empty string.
            while (str.EndsWith("."))
            {
                str = str.Substring(0, str.Length - 1);
            }
            if (!UrlSegment.UseLowerCaseSegments)
            {
                return str;
            }
            return str.ToLowerInvariant();
        }

        internal static string ReplaceIllegalNames(string inputString)
        {
            if (regexInvalidSegmentNames.IsMatch(inputString))
            {
                return string.Format("{0}_", inputString);
            }
            return inputString;
        }

        internal static string ReplaceIllegalChars(string inputString)
        {
            StringBuilder builder = new StringBuilder(inputString);
            MatchCollection matchArray = regexFindInvalidUrlChars.Matches(inputString);
            for (int i = 0; i < matchArray.Count; i++)
            {
                // Each match is overwritten by exactly one character, so the match indexes stay
                // aligned with the builder throughout the loop.
                object mappedChar = UrlSegment.URLCharacterMap[builder[matchArray[i].Index]];
                if (mappedChar != null)
                {
                    builder[matchArray[i].Index] = (char)mappedChar;
                }
                else
                {
                    builder[matchArray[i].Index] = '?';
                }
            }
            // '?' marks characters with no mapping. They are removed only after the loop, because
            // removing them earlier would shift the indexes of later matches.
            builder.Replace("?", "");
            return builder.ToString();
        }

    }

}
