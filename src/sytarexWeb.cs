/*
 * Fetches web pages over HTTP, pulls pieces out of their HTML with regular expressions, and
 * translates text by querying an online translation page. Translate splits text into lines, and
 * each line becomes one request built from the language-pair code. The returned page goes through
 * DownloadURL, then GetTagsByName picks out the div elements and the translated text is lifted
 * from one of them. The parsing helpers share one scheme: GetExpressionForTagContents gives the
 * pattern for a whole element, GetTagByName applies it to a string, and StripComments removes
 * comments first. Head, Title, Body and Text chain these to cut a page down, and ISOtoASCII
 * rewrites characters using a replacement table held in the project resources.
 */
using System;
using System.Text;
using System.Net;

namespace SYTAREX.Services
{
    public class sytarexWeb
    {
        #region Translate
        /// <summary>
        /// The comment beside each member gives the source and target language codes that
        /// LangPairConst sends for it.
        /// </summary>
        public enum LangPair
        {
            EnglishToGerman,            //["en","de"],
            EnglishToSpanish,           //["en","es"],
            EnglishToFrench,            //["en","fr"],
            EnglishToItalian,           //["en","it"],
            EnglishToPortuguese,        //["en","pt"],
            EnglishToJapanese,          //["en","ja"],
            EnglishToKorean,            //["en","ko"],
            EnglishToRussian,           //["en","ru"],
            EnglishToChineseSimplified, //["en","zh-CN"],
            GermanToEnglish,            //["de","en"],
            GermanToFrench,             //["de","fr"],
            SpanishToEnglish,           //["es","en"],
            FrenchToEnglish,            //["fr","en"],
            FrenchToGerman,             //["fr","de"],
            ItalianToEnglish,           //["it","en"],
            PortugueseToEnglish,        //["pt","en"],
            JapaneseToEnglish,          //["ja","en"],
            KoreanToEnglish,            //["ko","en"],
            ChineseSimplifiedToEnglish, //["zh-CN","en"],
            None,                       //None,
        }

        /// <summary>
        /// Builds the langpair query value: the two codes joined by a pipe that is already
        /// percent-encoded as %7C, so the value is appended to the URL without further escaping.
        /// </summary>
        static string LangPairConst(LangPair LangPair)
        {
            switch (LangPair)
            {
                case LangPair.ChineseSimplifiedToEnglish: return "zh-CN%7Cen";
                case LangPair.EnglishToChineseSimplified: return "en%7Czh-CN";
                case LangPair.EnglishToFrench: return "en%7Cfr";
                case LangPair.EnglishToGerman: return "en%7Cde";
                case LangPair.EnglishToItalian: return "en%7Cit";
                case LangPair.EnglishToJapanese: return "en%7Cja";
                case LangPair.EnglishToKorean: return "en%7Cko";
                case LangPair.EnglishToRussian: return "en%7Cru";
                case LangPair.EnglishToPortuguese: return "en%7Cpt";
                case LangPair.EnglishToSpanish: return "en%7Ces";
                case LangPair.FrenchToEnglish: return "fr%7Cen";
                case LangPair.FrenchToGerman: return "fr%7Cde";
                case LangPair.GermanToEnglish: return "de%7Cen";
                case LangPair.GermanToFrench: return "de%7Cfr";
                case LangPair.ItalianToEnglish: return "it%7Cen";
                case LangPair.JapaneseToEnglish: return "ja%7Cen";
                case LangPair.KoreanToEnglish: return "ko%7Cen";
                case LangPair.PortugueseToEnglish: return "pt%7Cen";
                case LangPair.SpanishToEnglish: return "es%7Cen";
            }
            // Reached for None and for any other value without a case, so these are translated
            // English to German.
            return "en%7Cde";
        }

        /// <summary>
        /// Performs a blocking GET and returns the whole response body; network or HTTP errors
        /// surface as exceptions to the caller, which TranslateString catches.
        /// </summary>
        public static string DownloadURL(string URL)                                                                            //Retrieve source code of a webpage
        {
            HttpWebRequest Req = (HttpWebRequest)System.Net.WebRequest.Create(URL);
            Req.Method = "GET";
            Req.ContentType = "application/x-www-form-urlencoded";
            Req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
            // Uses the system proxy and logs on to it with the credentials of the current Windows
            // user.
            Req.Proxy = WebRequest.DefaultWebProxy;
            Req.Proxy.Credentials = CredentialCache.DefaultCredentials;
            HttpWebResponse resp = (HttpWebResponse)Req.GetResponse();
            // The body is always decoded as UTF-8, whatever charset the server declares.
            System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream(), System.Text.Encoding.UTF8);
            string Html = sr.ReadToEnd();
            // Closing the response frees its connection; without it, requests to one host wait
            // for a free connection once the connection limit is reached.
            resp.Close();
            return Html;
        }

        /// <summary>
        /// Each line costs one web request. Splitting on CRLF drops empty lines, so "Hi\r\n\r\nBye"
        /// goes out as two requests and comes back with a single CRLF between the results, while
        /// lines joined by a bare LF stay together as one request.
        /// </summary>
        public static string Translate(string SourceString, LangPair langPair)
        {
            if (SourceString.Contains("\r\n"))
            {
                var strings = SourceString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < strings.Length; i++)
                    strings[i] = Translate(strings[i], langPair);
                return string.Join("\r\n", strings);
            }
            else
                return TranslateString(SourceString, langPair);
        }

        /// <summary>
        /// Returns an empty string on any failure, including network errors and a page with fewer
        /// than three div elements, so callers cannot tell a failure from an empty translation.
        /// </summary>
        static string TranslateString(string SourceString, LangPair langPair)
        {
            try
            {
                // Only the text is escaped; the language pair comes preformatted from
                // LangPairConst.
                string QueryURL = "http://translate.google.com/translate_t?" + "text=" + Uri.EscapeDataString(SourceString) + "&langpair=" + LangPairConst(langPair); ;
                string Html = DownloadURL(QueryURL);
                // Takes the third div of the result page (index 2) as the one holding the
                // translation; whether that holds depends on the page layout.
                string[] divs = GetTagsByName("div", Html);
                // The closing tag must repeat the captured name through \k<tag>, and without
                // Singleline no part may cross a line break; when nothing matches, the text group
                // is empty and an empty string results.
                System.Text.RegularExpressions.Regex textExpression = new System.Text.RegularExpressions.Regex(@"<(?<tag>.*).*>(?<text>.*)</\k<tag>>");
                var textMatch = textExpression.Match(divs[2]);
                return ISOtoASCII(textMatch.Groups["text"].Value);
            }
            catch { return ""; }
        }
        #endregion

        #region Parsing
        #region GetTagsByName
        /// <summary>
        /// Returns each element with the given tag name in document order, with comments stripped
        /// first so that tags inside them are skipped. TagName goes into the pattern unescaped, so
        /// it is read as regex syntax. Nested elements of the same name each yield a match that
        /// ends at the first closing tag: "&lt;div&gt;&lt;div&gt;x&lt;/div&gt;&lt;/div&gt;" gives
        /// "&lt;div&gt;&lt;div&gt;x&lt;/div&gt;" and "&lt;div&gt;x&lt;/div&gt;".
        /// </summary>
        public static string[] GetTagsByName(string TagName, string Source)
        {
            System.Text.RegularExpressions.RegexOptions RO = System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Singleline;
            string RegExpr;
            if (TagName != "!")
            {
                Source = StripComments(Source);
                // The name must be followed by '>' or by whitespace and attributes, so asking for
                // "b" matches neither <br> nor <body>.
                RegExpr = "<(?<TagName>" + TagName + @")(>|\s+[^>]*>)";
            }
            else
                RegExpr = "<(?<TagName>" + TagName + @")--";
            System.Text.RegularExpressions.MatchCollection matchCollection = System.Text.RegularExpressions.Regex.Matches(Source, RegExpr, RO);
            System.Collections.ArrayList ar = new System.Collections.ArrayList();
            foreach (System.Text.RegularExpressions.Match stagename in matchCollection)
                ar.Add(GetTagByName(TagName, Source.Substring(stagename.Groups["TagName"].Index - 1)));
            return (string[])ar.ToArray(typeof(string));
        }
        #endregion
        #region GetAllTags
        /// <summary>
        /// Returns every element and comment in the order their opening tags appear. Nothing is
        /// stripped here, so comments are kept. Elements that contain others are returned whole,
        /// and their children are returned again on their own.
        /// </summary>
        public string[] GetAllTags(string Source)
        {
            string RegExpr = @"<(?<Comment>!?)(?<Tag>[^>/\s]+)(>|\s+[^>]*>)";
            System.Text.RegularExpressions.MatchCollection matchCollection = System.Text.RegularExpressions.Regex.Matches(Source, RegExpr, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            System.Collections.ArrayList ar = new System.Collections.ArrayList();
            for (int i = 0; i < matchCollection.Count; i++)
            {
                string TagName;
                // An opening '!' marks a doctype, looked up with the doctype pattern, or a
                // comment, looked up with the comment pattern.
                if (matchCollection[i].Groups["Comment"].Value == "")
                    TagName = matchCollection[i].Groups["Tag"].Value;
                else if (string.Compare(matchCollection[i].Groups["Tag"].Value, "doctype", true) == 0)
                    TagName = "!doctype";
                else
                    TagName = "!";
                ar.Add(GetTagByName(TagName, Source.Substring(matchCollection[i].Index)));
            }
            return (string[])ar.ToArray(typeof(String));
        }
        #endregion
        #region GetExpressionForTagContents
        /// <summary>
        /// Gives the pattern for a complete element. The general case uses a lazy body and a
        /// backreference, so the closing tag must repeat the opening name; for example, "&lt;p
        /// class=a&gt;x&lt;/p&gt;" matches as a whole.
        /// </summary>
        private static string GetExpressionForTagContents(string strTagName)
        {
            if (strTagName == "!")
                return "<!.*?-->";
            else if (string.Compare(strTagName, "!doctype", true) == 0)
                return "<!doctype.*?>";
            else if (string.Compare(strTagName, "br", true) == 0)
                return @"<br\s*/?\s*>"; //br tags are special. They do not need to be closed (and twice if werent stand-alone closed)
            else
                return "<(" + strTagName + @")(>|\s+[^>]*>).*?</\1\s*>";
        }
        #endregion
        #region GetTagByName
        /// <summary>
        /// Returns the first full element of the named tag anywhere in strSource. If there is none,
        /// it falls back to the opening tag plus the one following character that is not '&lt;', so
        /// "&lt;p&gt;Hello" gives "&lt;p&gt;H". If even that finds nothing, the result is an empty
        /// string.
        /// </summary>
        private static string GetTagByName(string strTagName, string strSource)
        {
            string strTagExpression = GetExpressionForTagContents(strTagName);
            string strTagBeginning = "<" + strTagName + @"(>|\s+[^>]*>)[^<]";
            System.Text.RegularExpressions.RegexOptions reo = System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Singleline;
            System.Text.RegularExpressions.Match m;
            m = System.Text.RegularExpressions.Regex.Match(strSource, strTagExpression, reo);
            string result;
            if (m.Value == "") // workaround for tags that do not have an end tag (<p> for example)
            {
                m = System.Text.RegularExpressions.Regex.Match(strSource, strTagBeginning, reo);
                if (m == null)
                    result = strSource;
                else
                    result = m.Value;
            }
            else
                result = m.Value;
            return result;
        }
        #endregion
        #region StripComments
        /// <summary>
        /// Removes every comment that lies on one line; the pattern is built without Singleline, so
        /// '.' does not cross line breaks and comments spanning several lines remain.
        /// </summary>
        private static string StripComments(string strSource)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(GetExpressionForTagContents("!"));
            return r.Replace(strSource, "");
        }
        #endregion
        /// <summary>
        /// Rewrites text using the SpecialChars resource. Each line holds a pattern, a space, then
        /// its replacement, and the lines are applied in order as case-insensitive regular
        /// expressions, so earlier lines can change what later ones see.
        /// </summary>
        private static string ISOtoASCII(string strText)
        {
            string[] Separator = {"\r\n"};
            var SpecialChars = SYTAREX.Services.Properties.Resources.SpecialChars.ToString().Split(Separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var Char in SpecialChars)
            {
                // Only the first space divides pattern from replacement, so the replacement may
                // itself contain spaces.
                string in_text = Char.Substring(0, Char.IndexOf(" ")).Trim();
                string out_text = Char.Substring(Char.IndexOf(" ")).Trim();
                strText = System.Text.RegularExpressions.Regex.Replace(strText, in_text, out_text, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            return strText;
        }

        #endregion

        #region Parse HTML
        /// <summary>
        /// Returns the first head element, or the opening-tag fallback of GetTagByName when the
        /// head has no closing tag.
        /// </summary>
        public static string Head(string Source)
        {
            return GetTagByName("Head", Source);
        }

        /// <summary>
        /// Strips comments before searching so that a title inside a comment is ignored, then
        /// removes all tags from the match and trims it; a page without a title gives an empty
        /// string.
        /// </summary>
        public static string Title(string Source)
        {
            string S = StripComments(Source);
            S = GetTagByName("Title", S);

            string Pattern = @"<[^>]*>";
            S = System.Text.RegularExpressions.Regex.Replace(S, Pattern, "");
            return S.Trim();
        }

        public static string Body(string Source)
        {
            string S = GetTagByName("Body", Source);
            // With no body element the whole source is used, so Text still works on fragments.
            if (S == "")
                S = Source;
            return S;
        }

        /// <summary>
        /// Reduces a page to plain text: keeps the body only, removes comments and script elements,
        /// turns tags into spaces, replaces characters from the resource table, and collapses runs
        /// of whitespace.
        /// </summary>
        public static string Text(string Source)
        {
            System.Text.RegularExpressions.RegexOptions RO = System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Singleline;
            string S = Body(Source);
            S = StripComments(S);
            string Pattern = GetExpressionForTagContents("SCRIPT");
            S = System.Text.RegularExpressions.Regex.Replace(S, Pattern, "", RO);

            Pattern = @"<[^>]*>";
            // Tags become a space rather than nothing, so "a<br>b" reads "a b" instead of "ab".
            S = System.Text.RegularExpressions.Regex.Replace(S, Pattern, " ", RO);
            S = ISOtoASCII(S);
            // Runs after ISOtoASCII, so an "&amp;" produced by a table replacement still ends as
            // "&".
            S = System.Text.RegularExpressions.Regex.Replace(S, @"&amp;", "&", RO);
            System.Text.RegularExpressions.MatchCollection m;
            // Each pass turns non-overlapping pairs of whitespace characters into one space: five
            // spaces become three, then two, then one, and the loop stops when no pair is left. A
            // lone newline or tab stays as it is.
            do
            {
                S = System.Text.RegularExpressions.Regex.Replace(S, @"\s\s", " ");
                m = System.Text.RegularExpressions.Regex.Matches(S, @"\s\s");
            }
            while (m.Count > 0);
            return S.Trim();
        }
        #endregion

    }
}
