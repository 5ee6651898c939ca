/*
 * Rewrites a JSON string token by token through LitJson's JsonReader so the mappers can bind it to
 * .NET members. Property names containing a double underscore are dropped together with their
 * whole value. Other names lose each inner underscore, and the character after it is uppercased.
 * Each value and closing bracket is written with a trailing comma, and a final regex strips the
 * commas left before a closing bracket or at the end.
 */
using LitJson;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace LitJsonX
{
    internal static class Web
    {
        /// <summary>
        /// Matches anywhere in the name, so both __id and my__x are hidden.
        /// </summary>
        private static Regex hiddenAttributeMatch = new Regex(@"__\w+");
        /// <summary>
        /// The lookbehind keeps a leading underscore: _id stays _id, while hit_points becomes
        /// hitPoints.
        /// </summary>
        private static Regex newWordMatch = new Regex(@"(?<!^)_(\w)");

        public static string ConvertToDotNet(string json)
        {

            JsonReader jReader = new JsonReader(json);
            StringBuilder sb = new StringBuilder();
            int arrayDepth = 0;
            int objectDepth = 0;
            // While true, tokens are skipped until the hidden property's value has been read in
            // full; the two depths track how far inside that value the reader is.
            bool trim = false;
            while (!jReader.EndOfJson)
            {
                jReader.Read();
                if (trim == false)
                {
                    switch (jReader.Token)
                    {
                        case JsonToken.ArrayEnd:
                            sb.Append("],");
                            break;
                        case JsonToken.ArrayStart:
                            sb.Append("[");
                            break;
                        case JsonToken.ObjectEnd:
                            sb.Append("},");
                            break;
                        case JsonToken.ObjectStart:
                            sb.Append("{");
                            break;
                        case JsonToken.PropertyName:
                            if (hiddenAttributeMatch.IsMatch(jReader.Value.ToString()))
                            {
                                trim = true;
                            } 
                            else
                            {
                                sb.AppendFormat("\"{0}\":", newWordMatch.Replace(jReader.Value as string, m =>
                                {
                                    // The match is the underscore plus one character; keeping only
                                    // the last character and uppercasing it drops the underscore.
                                    return m.Value.Substring(m.Length - 1).ToUpper();

                                }));

                            }
                            
                            break;
                        default:
                            // Scalars are reserialized through JsonData so strings get their
                            // quotes and escapes back.
                            sb.AppendFormat("{0},", jReader.Value == null ? "null" : new JsonData(jReader.Value).ToJson());
                            break;
                    }
                }
                else
                {
                    switch (jReader.Token)
                    {
                        case JsonToken.ArrayEnd:
                            arrayDepth--;
                            break;
                        case JsonToken.ArrayStart:
                            arrayDepth++;
                            break;
                        case JsonToken.ObjectEnd:
                            objectDepth--;
                            break;
                        case JsonToken.ObjectStart:
                            objectDepth++;
                            break;
                    }
                    // A scalar value leaves both depths at zero, so skipping ends at once; an
                    // object or array ends skipping at its own closing token.
                    if (arrayDepth == 0 && objectDepth == 0)
                    {
                        trim = false;
                    }
                }
            }
            // For example {"a":[1,2]} is built as {"a":[1,2,],}, and reduced back to {"a":[1,2]}.
            return Regex.Replace(sb.ToString(), @",(?=[]}]|\Z)", string.Empty);
        }


    }
}
