/*
 * Looks up a telephone number in a public online directory and turns the returned HTML into an
 * entry for up to two people. An entry holds surnames and first names, an address split into
 * street, postcode, town and district, and a guessed gender per first name. Lookup fetches the
 * page and constructs an entry only when a name link is present. The private constructor extracts
 * raw text with two regexes, ParseName splits the names and GenderHelper classifies the first
 * names. All properties are set once during construction.
 */
using System.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using RenriNex.Interop.Gender;
using RenriNex.WebHelper;

namespace RenriNex.ValreRix.Basismodul
{
    public class Telefonbucheintrag
    {
        #region Statics

        /// <summary>
        /// Fixed browser user-agent string sent with every request.
        /// </summary>
        private const string UserAgentString = "Mozilla/5.0 (Windows; U; Windows NT 5.1; de-DE; rv:1.9.1) Gecko/20090624 Firefox/3.5 (.NET CLR 3.5.30729)";
        // Als Umlaute werden fehlerhafterweise UTF-8-Texte geliefert - das stimmt aber nicht.
        // Mit einem ISO-8859-1-Parser kommen die Daten aber sauber an.
        private const string UrlDasÖrtliche = "http://www.dasoertliche.de/Controller?form_name=search_inv&ph=";

        /// <summary>
        /// Captures the text of the first link whose class starts with name; the lazy quantifier
        /// stops at the first closing anchor.
        /// </summary>
        private static Regex regexName = new Regex(@"<a[^>]* class=""name[^>]*>(.*?)</a>");
        /// <summary>
        /// Captures the first address block; Singleline lets it span lines, though Lookup has
        /// already removed line breaks.
        /// </summary>
        private static Regex regexStreet = new Regex(@"<address>(.*?)</address>", RegexOptions.Singleline | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        #endregion

        #region private member

        /// <summary>
        /// Name takes the first word and Vorname one or more following words, each kept as its own
        /// capture. After an optional comma, Name2 takes a word only if whitespace follows it, and
        /// Vorname2 takes the remaining words.
        /// </summary>
        private static Regex regex = new Regex(@"(?<Name>[\w\.-]+)\s+(?<Vorname>[\w\.-]+\s*)+(,\s*(?<Name2>[\w\.-]+\s+)?(?<Vorname2>[\w\.-]+\s*)+)?",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// Conjunctions become commas so a couple splits into two people. Example: Muster Anna u
        /// Peter becomes Muster Anna,Peter, giving Name Muster and Vorname Anna. Peter has no
        /// trailing space, so it lands in Vorname2, and Name2 then falls back to Muster. A failed
        /// match leaves every group empty, so all four names become empty strings.
        /// </summary>
        private void ParseName(string expression)
        {
            expression = expression
                .Replace(" u ", ",")
                .Replace(" und ", ",")
                .Replace(" u. ", ",")
                .Replace("&nbsp;"," ");

            var match = regex.Match(expression);

            if (match != null)
            {
                this.Vorname = string.Join(" ", match.Groups["Vorname"].Captures.Cast<Capture>().Select(capture => capture.Value).ToArray()).Trim();
                this.Name = match.Groups["Name"].Value.Trim();

                this.Vorname2 = string.Join(" ", match.Groups["Vorname2"].Captures.Cast<Capture>().Select(capture => capture.Value).ToArray()).Trim();
                this.Name2 = match.Groups["Name2"].Value.Trim();

                if (!string.IsNullOrWhiteSpace(this.Vorname2))
                {
                    // Only a second word that differs from Name, where neither contains the other,
                    // is examined. For Muster Anna, Beispiel Peter, Name2 is Beispiel. For any of
                    // the four listed gender results it moves in front of Vorname2, giving
                    // Beispiel Peter, and Name2 is then set to Muster below.
                    if (!string.IsNullOrWhiteSpace(this.Name2) && !string.IsNullOrWhiteSpace(this.Name) && !this.Name2.Contains(this.Name) && !this.Name.Contains(this.Name2))
                    {
                        var gender = GenderHelper.GenderInstance.GetGender(this.Name2);

                        switch (gender)
                        {
                            case GenderResult.NotFound:
                            case GenderResult.Ambigious:
                            case GenderResult.Male:
                            case GenderResult.Female:
                                this.Vorname2 = this.Name2 + " " + this.Vorname2;
                                this.Name2 = string.Empty;
                                break;
                        }
                    }

                    // Reached only when a second first name exists; otherwise Name2 keeps the
                    // matched group value.
                    if (string.IsNullOrWhiteSpace(this.Name2))
                        this.Name2 = this.Name;
                }
            }
        }

        #endregion

        #region public interface

        public string Telefonnummer { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Der Vorname bekommt den weitesten umfang aus der Datenquelle - d.h. auch Zweinamen und Nebennamen
        /// </summary>
        public string Vorname { get; private set; }

        public string Straße { get; private set; }

        public string PLZ { get; private set; }

        public string Ort { get; private set; }

        public string Ortsteil { get; private set; }

        public Gender? Geschlecht { get; private set; }

        /// <summary>
        /// Der Nachname nur für den 2. Parent bekommt den weitesten umfang aus der Datenquelle - d.h. auch Zweinamen und Nebennamen
        /// </summary>
        public string Name2 { get; private set; }

        public string Vorname2 { get; private set; }

        public Gender? Geschlecht2 { get; private set; }

        #endregion

        #region construction

        /// <summary>
        /// Takes only the first match of each regex from a response whose line breaks are already
        /// removed.
        /// </summary>
        private Telefonbucheintrag(string telefonnummer, string respFromServer)
        {
            this.Telefonnummer = telefonnummer;

            var t = string.Empty;
            if (regexName.Match(respFromServer).Groups.Count > 0)
            {
                t = regexName.Match(respFromServer).Groups[1].Value;
                // Tags are stripped before the tab, escape and entity cleanup, so markup nested in
                // the link text disappears.
                t = StripTagsCharArray(t).Replace("\t", "").Replace("\",", "").Replace("%20", " ").Replace("&nbsp;", " ");
            }

            var str = string.Empty;
            if (regexStreet.Match(respFromServer).Groups.Count > 0)
            {
                str = regexStreet.Match(respFromServer).Groups[1].Value;
                str = StripTagsCharArray(str).Replace("\t", "").Replace("\",", "").Replace("%20", " ").Replace("&nbsp;", " ");
            }

            // Hier wird über den regulären Ausdruck der Name gesplittet!
            ParseName(t);

            str = str.Trim();
            // Expects comma-separated street, postcode with town, and an optional district.
            // Hauptstr. 1, 12345 Musterstadt gives Straße Hauptstr. 1, PLZ 12345 and Ort
            // Musterstadt. Fewer than two parts leaves all address fields null, and four or more
            // parts set no Ortsteil.
            var address = str.Split(new[] { ',' });

            if (address.Length >= 2)
            {
                this.Straße = address[0].Trim();

                var plzOrt = address[1].Trim().Split(new[] { ' ' }, 2);
                // Splits at the first space only, so a town name with spaces stays whole; a lone
                // postcode without a town sets neither field.
                if (plzOrt.Length > 1)
                {
                    this.PLZ = plzOrt[0];
                    this.Ort = plzOrt[1];
                }
            }

            if (address.Length == 3)
            {
                this.Ortsteil = address[2].Trim();
            }

            #region Geschlecht ermitteln

            // Ambiguous names count as female and unknown ones as male; any other result leaves
            // Geschlecht null. Vorname2, often empty, is classified the same way below.
            switch (GenderHelper.GenderInstance.GetGender(this.Vorname))
            {
                case GenderResult.Female:
                case GenderResult.Ambigious:
                    this.Geschlecht = Gender.w;
                    break;
                case GenderResult.NotFound:
                case GenderResult.Male:
                    this.Geschlecht = Gender.m;
                    break;
            }

            switch (GenderHelper.GenderInstance.GetGender(this.Vorname2))
            {
                case GenderResult.Female:
                case GenderResult.Ambigious:
                    this.Geschlecht2 = Gender.w;
                    break;
                case GenderResult.NotFound:
                case GenderResult.Male:
                    this.Geschlecht2 = Gender.m;
                    break;
            }

            #endregion
        }

        #endregion

        #region static interface

        /// <summary>
        /// Returns null when the page holds no name link or the request fails with a WebException;
        /// other exceptions reach the caller.
        /// </summary>
        public static Telefonbucheintrag Lookup(string telefonnummer)
        {
            try
            {
                //Aufruf der Seite, um der Ausgabe von dasoertliche.de auswerten zu können
                var req = WebRequestFactory.CreateWebRequest(UrlDasÖrtliche + telefonnummer);
                req.Method = "GET";
                var cookies = new CookieContainer();
                req.CookieContainer = cookies;
                req.UserAgent = UserAgentString;

                var resp = (HttpWebResponse)req.GetResponse();
                var stream = resp.GetResponseStream();
                var sr = new StreamReader(stream, Encoding.GetEncoding("ISO-8859-1"), true);
                var respFromServer = sr.ReadToEnd();

                sr.Close();
                stream.Close();
                resp.Close();

                // Line breaks are removed so regexName, which lacks Singleline, can still match
                // link text that spanned lines.
                respFromServer = respFromServer.Replace("\n", "");
                respFromServer = respFromServer.Replace("\r", "");

                if (regexName.IsMatch(respFromServer))
                {
                    return new Telefonbucheintrag(telefonnummer, respFromServer);
                }

                return null;
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Drops every character from a &lt; up to the next &gt;, brackets included, so
        /// &lt;b&gt;Anna&lt;/b&gt; x gives Anna x; a &gt; outside a tag is dropped too. The output
        /// is never longer than the input, so one buffer of source.Length suffices. source must not
        /// be null.
        /// </summary>
        public static string StripTagsCharArray(string source)
        {
            var chars = new char[source.Length];
            var arrayIndex = 0;
            var inside = false;

            for (var i = 0; i < source.Length; i++)
            {
                var let = source[i];
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (inside)
                    continue;
                chars[arrayIndex] = let;
                arrayIndex++;
            }
            return new string(chars, 0, arrayIndex);
        }

        #endregion
    }
}
