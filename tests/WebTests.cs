using System;
using System.Diagnostics;
using System.Net;
using SYTAREX.Services;
using Xunit;

/// <summary>
/// The translation page stand-in (stubs/translate) on a free port of 127.0.0.1.
/// </summary>
public class TranslatePageFixture : IDisposable
{
    public readonly int Port = StandIns.FreePort();
    readonly Process _page;

    public TranslatePageFixture()
    {
        // The port goes both to the script as its argument and to Start.
        _page = StandIns.Start("python3", "stubs/translate/translate_page.py " + Port, Port);
    }

    public void Dispose()
    {
        StandIns.Stop(_page);
    }
}

public class WebTests : IClassFixture<TranslatePageFixture>
{
    readonly TranslatePageFixture _page;

    public WebTests(TranslatePageFixture page)
    {
        _page = page;
    }

    string TranslateThroughProxy(string text, int proxyPort)
    {
        IWebProxy systemProxy = WebRequest.DefaultWebProxy;
        // DefaultWebProxy is static and shared by the process, so the finally block restores it
        // for other tests even when Translate throws.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + proxyPort);
        try
        {
            return sytarexWeb.Translate(text, sytarexWeb.LangPair.EnglishToGerman);
        }
        finally
        {
            WebRequest.DefaultWebProxy = systemProxy;
        }
    }

    [Fact]
    public void TranslateGoesThroughTheProxyLineByLine()
    {
        Assert.Equal("Hallo welt", TranslateThroughProxy("Hello world", _page.Port));
        // The blank middle line is expected to vanish from the result.
        Assert.Equal("Guten morgen\r\nDie wasser ist grun", TranslateThroughProxy("Good morning\r\n\r\nThe water is green", _page.Port));
        Assert.Equal("", TranslateThroughProxy("Hello world", StandIns.FreePort()));
    }

    [Fact]
    public void DownloadURLReadsALocalPage()
    {
        string page = sytarexWeb.DownloadURL("http://127.0.0.1:" + _page.Port + "/translate_t?text=water&langpair=en%7Cfr");

        Assert.Contains("<div id=\"result\">eau</div>", page);
    }

    [Fact]
    public void TagsByNameSkipCommentsAndMatchNestedDivsToTheFirstClosingTag()
    {
        string[] divs = sytarexWeb.GetTagsByName("div", "<div>a</div><!-- <div>c</div> --><div class=x><div>b</div></div><dl></dl>");

        // The commented div is skipped, the outer div ends at the first closing tag, its inner div
        // is still listed on its own, and dl is not a match.
        Assert.Equal(new[] { "<div>a</div>", "<div class=x><div>b</div>", "<div>b</div>" }, divs);
    }

    [Fact]
    public void AllTagsIncludeDoctypeChildrenAndComments()
    {
        string[] tags = new sytarexWeb().GetAllTags("<!DOCTYPE html>\n<p>a<b>b</b></p><!-- c --><br>");

        // GetAllTags lists nested tags after their parent and keeps the doctype, comments and the
        // void br tag.
        Assert.Equal(new[] { "<!DOCTYPE html>", "<p>a<b>b</b></p>", "<b>b</b>", "<!-- c -->", "<br>" }, tags);
    }

    [Fact]
    public void HeadTitleAndBody()
    {
        string page = "<html><head><!-- <title>Old</title> --><title> New </title></head><body><p>x</p></body></html>";

        Assert.Equal("<head><!-- <title>Old</title> --><title> New </title></head>", sytarexWeb.Head(page));
        Assert.Equal("New", sytarexWeb.Title(page));
        Assert.Equal("<body><p>x</p></body>", sytarexWeb.Body(page));
        // Input with no body tag is returned as it is.
        Assert.Equal("<p>fragment</p>", sytarexWeb.Body("<p>fragment</p>"));
    }

    [Fact]
    public void TextIsPlainAsciiWithoutScriptsTagsOrRunsOfWhitespace()
    {
        string page = "<html><head><title>T</title></head><body>\r\n<script type=\"text/javascript\">var x = 1;</script>" +
                      "<h1>Caf\u00e9   &quot;Zo\u00eb&quot;</h1><!-- hidden -->\r\n\r\n<p>\u00c9COLE &lt;3 &amp; \u00dcber<br>stra\u00dfe</p></body></html>";

        // Accents fold to plain letters, ß becomes ss, entities decode, br and whitespace runs
        // become one space, and the script and comment are dropped.
        Assert.Equal("Cafe \"Zoe\" ECOLE <3 & Uber strasse", sytarexWeb.Text(page));
    }
}
