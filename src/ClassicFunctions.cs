/*
 * Fills a text template by swapping each {{key}} token for a value chosen by its key, using a
 * regex match and then a string replace. Only the keys Server and UserId are known, and any other
 * key throws an exception.
 */
using System;
using System.Text.RegularExpressions;

namespace Quaratia.Legacy.Version3_1
{
    internal class ClassicFunctions {
        static readonly Regex _STENCIL_REGEX = new Regex(@"\{\{(?<stencil>.+?)\}\}");
        internal ClassicFunctions() {
        }

        public static string ProcessStencil(string template, bool companySpecific, string location, string userID) {
            string processedStencil = template;
            string currentStencil;

            // Matches come from the original template, so inserted values are never rescanned.
            // Replace swaps every copy of a token: for example, "{{UserId}}-{{UserId}}" with user
            // "u1" becomes "u1-u1" on the first match.
            foreach (Match currentMatch in _STENCIL_REGEX.Matches(template)) {
                currentStencil = currentMatch.Groups["stencil"].Value;

                processedStencil = processedStencil.Replace("{{" + currentStencil + "}}", GetStencilValue(currentStencil, companySpecific, location, userID));
            }

            return processedStencil;
        }

        private static string GetStencilValue(string stencilKey, bool companySpecific, string location, string userID) {
            switch (stencilKey) {
                case "Server":
                    return companySpecific ? location : "www.stencil-host.example/GUIguide/public"; //only company specific users would use a provided Report Location
                case "UserId":
                    return userID;
                default:
                    throw new System.Exception("Unrecognized Stencil Key");
            }
        }
    }
}
