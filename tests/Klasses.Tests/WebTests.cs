/*
 * Drives pages of a hosted ASP.NET site through the AspNetSite fixture. It checks the rendered
 * HTML, headers, status codes and side effects that the Klasses web helpers produce. xUnit creates
 * one fixture for the whole class, so every test talks to the same running site. Each Get or Post
 * returns a Response carrying Status, Header and Body. Several pages print their results as comma-
 * or pipe-separated lists, which the tests compare as whole strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Klasses.Tests
{
    public class WebTests : IClassFixture<AspNetSite>
    {
        private readonly AspNetSite _site;

        /// <summary>
        /// xUnit passes in the single fixture instance that all tests in this class share.
        /// </summary>
        public WebTests(AspNetSite site)
        {
            _site = site;
        }

        [Fact]
        public void ReadsTheSiteConfiguration()
        {
            Response response = _site.Get("config.aspx");
            Assert.Equal(200, response.Status);
            // The page prints its configuration reads joined by pipes, and the empty segments are
            // part of the expected output.
            Assert.Equal("Server=main;Database=orders|Server=reports;Database=archive||Server=reports;Database=archive||Hello from web.config|True", response.Body);
        }

        [Fact]
        public void RegistersPageScripts()
        {
            string html = _site.Get("scripts.aspx").Body;
            // Assert.Single makes sure the helper script function is emitted once, not duplicated.
            Assert.Single(Regex.Matches(html, "function htd_getElement").Cast<Match>());
            Assert.Contains("document.getElementById('name').focus();", html);
            Assert.Contains("document.location = \"#part\\\"2\";", html);
            Assert.Contains("window.open('http://example.org/a\\u0027b');", html);
            Assert.Contains("function scrollup_list()", html);
            Assert.Contains("o.scrollTop -= 7", html);
            Assert.Contains("onmousedown=\"scrollup_list();\"", html);
            Assert.Contains("onmouseup=\"clearInterval(timer_list);\"", html);
            Assert.Single(Regex.Matches(html, "window.onbeforeunload = confirmExit;").Cast<Match>());
            Assert.Contains("rememberControlValues('form1')", html);
            // The Save button clears needToConfirm on click, so its submit skips the exit prompt;
            // the Other button gets no such handler.
            Assert.Contains("value=\"Save\" onclick=\"needToConfirm = false;\" id=\"save\"", html);
            Assert.Contains("value=\"Other\" id=\"other\"", html);
            Assert.Contains(">__doPostBack('save','@@@@@buttonPostBack')#__doPostBack('save','x')<", html);
            // A plain GET is not a postback, so all three flags are False.
            Assert.Contains("\"posted\">False,False,False<", html);
            Assert.Contains("\"root\">http://127.0.0.1/<", html);
        }

        [Theory]
        [InlineData("save", "go", "True,True,False")]
        [InlineData("save", "stop", "True,False,False")]
        [InlineData("other", "", "False,False,True")]
        public void DidControlPostbackReadsTheEventTarget(string target, string argument, string expected)
        {
            // View state is scraped from a fresh GET and sent back URL-escaped, since it can
            // contain +, / and =, so the page accepts the POST as a postback.
            string viewState = Regex.Match(_site.Get("scripts.aspx").Body, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            string html = _site.Post("scripts.aspx", "__EVENTTARGET=" + target + "&__EVENTARGUMENT=" + argument +
                "&__VIEWSTATE=" + Uri.EscapeDataString(viewState) + "&name=x").Body;
            // The rows show that the first two flags follow the save target and whether its
            // argument is "go", while the third follows the other control.
            Assert.Contains("\"posted\">" + expected + "<", html);
        }

        [Fact]
        public void ForceSecureRedirectsToHttps()
        {
            // The secure=1 query makes the page answer with a 302 redirect to an https address.
            Response response = _site.Get("scripts.aspx", "secure=1");
            Assert.Equal(302, response.Status);
            Assert.StartsWith("https://", response.Header("Location"));
        }

        [Fact]
        public void WritesResponses()
        {
            Response download = _site.Get("responses.aspx", "job=download");
            Assert.Equal("application/octet-stream", download.Header("Content-Type"));
            Assert.Equal("attachment; filename=\"report 1.csv\"", download.Header("content-disposition"));
            Assert.Equal("file,bytes", download.Body);

            Response csv = _site.Get("responses.aspx", "job=csv");
            Assert.Equal("application/vnd.ms-excel", csv.Header("Content-Type"));
            Assert.Equal("inline;filename=people.csv", csv.Header("Content-Disposition"));
            // Line endings are normalized to "\r\n" so the comparison does not depend on how the
            // body's line breaks arrived.
            Assert.Equal("\"name\",\"age\"\r\n\"Ada\",\"36\"\r\n", csv.Body.Replace("\r\n", "\n").Replace("\n", "\r\n"));

            Response moved = _site.Get("responses.aspx", "job=moved");
            Assert.Equal(301, moved.Status);
            Assert.Equal("/new/place.aspx", moved.Header("Location"));

            Assert.Equal("2->0", _site.Get("responses.aspx", "job=cache").Body);
        }

        [Fact]
        public void LogsWebErrorsAndNotifications()
        {
            // A unique temporary log path is passed to the page, and the file is deleted
            // afterwards even if an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                _site.Get("responses.aspx", "job=log&file=" + Uri.EscapeDataString(file));
                string[] lines = File.ReadAllLines(file);
                Assert.Equal(2, lines.Length);
                // Each log line is tab-separated: the entry type, the full request URL with its
                // query, the message and, for errors, the outer and inner exception messages
                // followed by a stack.
                Assert.Matches("\tNOTIFICATION:\thttp://[^\t]*/responses.aspx\\?job=log[^\t]*\tbackup done\t$", lines[0]);
                Assert.Matches("\tERROR:\thttp://[^\t]*/responses.aspx\\?job=log[^\t]*\tsave failed\touterinner, stack: ", lines[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SessionValuesLastAcrossRequests()
        {
            Response first = _site.Get("session.aspx");
            string[] parts = first.Body.Split('|');
            Assert.Equal("False,0,-1,,none,null", parts[1]);
            // Only the name=value part of the cookie is kept and sent back, so the second request
            // joins the same session; the body's first field must appear in that cookie.
            string cookie = first.Header("Set-Cookie").Split(';')[0];
            Assert.Contains(parts[0], cookie);

            Response second = _site.Get("session.aspx", "", cookie);
            // The second response repeats the first field and shows the values stored during the
            // first request.
            Assert.Equal(parts[0] + "|True,1,1,Ada,Ada,Ada", second.Body);
        }

        [Fact]
        public void WebControlRoutinesOnAPage()
        {
            // The body is HTML-decoded before matching, and each watermark text is expected to end
            // in a non-breaking space.
            string html = System.Net.WebUtility.HtmlDecode(_site.Get("controls.aspx").Body);
            Assert.Contains("\"found\">True,deep,True,True,False,True,True,None,Lyon,3,Paris,2<", html);
            Assert.Contains("onfocus=\"javascript:js_waterMark_Focus('search', 'Search \\'all\\'\u00a0','watermark_textbox', 'normal_textbox')\"", html);
            Assert.Contains("js_waterMark_Blur('city', 'City\u00a0','', 'plain')", html);
            Assert.Contains("js_waterMark_Submit('city', 'City\u00a0','', 'plain');", html);
            Assert.Contains("js_waterMark_Load('search', 'Search \\'all\\'\u00a0','watermark_textbox', 'normal_textbox');", html);
            Assert.Single(Regex.Matches(html, "function js_waterMark_Focus").Cast<Match>());
            Assert.Contains("onmouseover=\"this.childNodes[0].src='/images/over.png';\" onmouseout=\"this.childNodes[0].src='/images/out.png';\"", html);
            Assert.Contains("onmouseover=\"this.src='/images/over2.png';\" onmouseout=\"this.src='/images/out2.png';\"", html);
            Assert.Contains("roImage.src = '/images/over.png';", html);
            // The Enter-key handlers on the search box and the checkbox click the go button, while
            // the city box follows the "more" link.
            Assert.Matches("id=\"search\"[^>]*onkeydown=\"[^\"]*getElementById\\('go'\\).click\\(\\)", html);
            Assert.Matches("id=\"agree\"[^>]*onkeydown=\"[^\"]*getElementById\\('go'\\).click\\(\\)", html);
            Assert.Matches("id=\"city\"[^>]*onkeydown=\"[^\"]*location=document.getElementById\\('more'\\).href", html);
            Assert.Contains("onclick=\"go.disabled=true;__doPostBack('go','');\" id=\"go\"", html);
            Assert.Contains("onclick=\"return confirm('Sure it\\'s \\\\ ok?');\"", html);
            Assert.Contains("onchange=\"return confirm('Change?');\"", html);
            Assert.Contains("onchange=\"if (this.value == '2') {if (!confirm('Pick Lyon?')) { this.selectedIndex = 0; return false; }} else if (!confirm('Really?')) { this.selectedIndex = 0; return false; }\"", html);
            Assert.Contains("onchange=\"this.value = this.value.replace(", html);
            Assert.Contains("onchange=\"form1.submit();\"", html);
            Assert.Contains("onclick=\"return confirm('Delete the row?');\"", html);
            // Columns and texts that the page hides must not be rendered at all.
            Assert.DoesNotContain("Modify", html);
            Assert.DoesNotContain("EXTRA", html);
            Assert.DoesNotContain("Drop", html);
            Assert.DoesNotContain("NOTE", html);
            Assert.Contains("<td>made <b>here</b></td>", html);
            Assert.Contains("<option selected=\"selected\" value=\"2\">Lyon</option>", html);
        }

        [Fact]
        public void RolesThroughTheConfiguredProviders()
        {
            Assert.Equal("Admin:1::False Sales:2::False|Sales:2:alan:True|Admin:1:alan:False Sales:2:alan:True|ada,1,Admin, Sales|Sales" +
                "|Admin:1::False|Admin|.", _site.Get("roles.aspx").Body);
        }

        [Theory]
        [InlineData("key=5", "True,1,1,-1,4")]
        [InlineData("key=7&edit=1", "True,2,-1,0,7")]
        [InlineData("key=9", "False,0,-1,-1,1")]
        public void GridSearchFindsAKeyOnAnyPage(string query, string expected)
        {
            // The page prints five comma-separated results for the key in the query. Adding edit=1
            // changes the middle fields, and key 9 gives False in the first field.
            Assert.Equal(expected, _site.Get("grid.aspx", query).Body);
        }
    }
}
