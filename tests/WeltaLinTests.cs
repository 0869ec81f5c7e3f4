/*
 * Tests the WeltaLin API client: reading reply XML into results and lists, how calls are encoded
 * on the wire, caching by Cache-Control, and a null result when no service answers. Serve stands
 * in for the fixture for a single call: it listens on the next port, records the path, content
 * type and body of the one request, replies with success, and points ApiClient back at the fixture
 * even when the call throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using WeltaLin;
using Xunit;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class WeltaLinTests
    {
        private readonly ServiceFixture service;

        public WeltaLinTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void RepliesAreReadAsResultAndData()
        {
            ApiResult ok = ApiResult.FromXML("<response><result><code>success</code></result><User username=\"ann\" created=\"2012-01-31 10:00:00\"/>"
                + "<InboxFaxes><list type=\"list\"><fax uuid=\"1\"/><fax uuid=\"2\"/></list></InboxFaxes></response>");
            Assert.Equal(ApiResultState.Success, ok.State);
            // A missing attribute reads as "" and a missing element as null.
            Assert.Equal("ann", ok["User", "username"]);
            Assert.Equal("", ok["User", "missing"]);
            Assert.Null(ok["Missing"]);
            // Get parses the attribute to the type of its default value.
            Assert.Equal(new DateTime(2012, 1, 31, 10, 0, 0), ok["User"].Get("created", DateTime.MinValue));
            Assert.Empty(ok.GetList("Missing"));
            ApiList inbox = ok.GetList("InboxFaxes");
            // The InboxFaxes list holds one item, the inner list element, which in turn holds the
            // two faxes.
            Assert.Single(inbox);
            ApiList nested = (ApiList)inbox[0];
            Assert.Equal("2", nested[1].Get("uuid", ""));
            // Indexing past the end throws rather than returning null.
            Assert.Throws<IndexOutOfRangeException>(() => nested[2]);

            ApiResult error = ApiResult.FromXML("<response><result><code>no_fax</code><message>No fax</message><type>error</type></result></response>");
            // Any code other than success gives Failure; the message element becomes ErrorMessage
            // and the raw XML is kept.
            Assert.Equal(ApiResultState.Failure, error.State);
            Assert.Equal("No fax", error.ErrorMessage);
            Assert.Contains("<code>no_fax</code>", error.ResponseData.XmlResponse.InnerXml);
        }

        /// <summary>Answers each request with a success reply and keeps what was sent.</summary>
        private string Serve(Action call, string cacheControl = null)
        {
            // Uses the port after the fixture's.
            int port = new Uri(service.Url).Port + 1;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string received = null;
            Thread thread = new Thread(() =>
            {
                // GetContext blocks until a request arrives, so the thread answers exactly one
                // call.
                HttpListenerContext context = listener.GetContext();
                received = context.Request.Url.AbsolutePath + "\n" + context.Request.ContentType + "\n" + new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] reply = Encoding.UTF8.GetBytes("<response><result><code>success</code></result></response>");
                // The optional header lets a test see how the client caches replies.
                if (cacheControl != null)
                    context.Response.Headers.Add("Cache-Control", cacheControl);
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            thread.Start();
            ApiClient.Init("test-app", "test-secret", "http://127.0.0.1:" + port + "/");
            try
            {
                call();
                // Waits at most five seconds; if no request came, received is still null.
                thread.Join(5000);
            }
            finally
            {
                listener.Stop();
                ApiClient.Init("test-app", "test-secret", service.Url);
            }
            return received;
        }

        [Fact]
        public void CallsArePostedFormEncodedWithAppIdAndToken()
        {
            // The case-insensitive sorted keys fix the order flag, ids, none, price; the expected
            // body shows true sent as 1, null as an empty value, the array values A then B as
            // repeated ids[] entries, and app_id and user_token appended last, the token empty
            // here.
            var data = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
            {
                { "ids", new CallParamArray { "B", "A" } }, { "flag", true }, { "none", null }, { "price", 1.5 }
            };
            ApiResult result = null;
            string received = Serve(() => result = ApiClient.StaticApiCall("Common/ListStrings", data, false));
            Assert.Equal(ApiResultState.Success, result.State);
            Assert.Equal("/Common/ListStrings\napplication/x-www-form-urlencoded\nflag=1&ids[]=A&ids[]=B&none=&price=1.5&app_id=test-app&user_token=", received);
        }

        [Fact]
        public void AFileUploadIsSentMultipart()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "%PDF-1.4 letter");
            // The file part carries the temporary file's own name, while the name given to AddFile
            // travels in a separate filename field.
            string received = Serve(() => fax.Api.FaxJobApi.AddFile("letter.pdf", path, "Word", "14"));
            Assert.Contains("multipart/form-data; boundary=", received);
            Assert.Contains("name=\"file\"; filename=\"" + Path.GetFileName(path) + "\"", received);
            Assert.Contains("%PDF-1.4 letter", received);
            Assert.Contains("name=\"filename\"\r\n\r\nletter.pdf", received);
            Assert.DoesNotContain("name=\"fileToUpload\"", received);

            var noFile = new SortedDictionary<string, object> { { "filename", "x" } };
            // Without a file part this call returns null.
            Assert.Null(ApiClient.StaticApiCall("FaxJob/AddFile", noFile, false));
        }

        [Fact]
        public void AReplyIsKeptForTheMaxAgeOfItsCacheControl()
        {
            // A new id each run keeps an earlier cached reply from matching.
            var data = new SortedDictionary<string, object> { { "id", Guid.NewGuid().ToString("N") } };
            // The reply is cached for 600 seconds because of max-age.
            Serve(() => ApiClient.StaticApiCall("Common/ListCountries", data, true), "public, max-age=600");
            // the stand-in service would answer with its countries: the cache answers with the reply served
            Assert.Null(ApiClient.StaticApiCall("Common/ListCountries", data, true)["CountryList"]);
        }

        [Fact]
        public void NoAnswerGivesNull()
        {
            // TMP is saved and restored, so clearing it affects only this test.
            string tmp = Environment.GetEnvironmentVariable("TMP");
            // the caches find the temporary folder where TMP is not set, too
            Environment.SetEnvironmentVariable("TMP", null);
            try
            {
                // No service answers at this address.
                ApiClient.Init("test-app", "test-secret", "http://127.0.0.1:1/");
                Assert.Null(ApiClient.StaticApiCall("Common/ListVersions", new SortedDictionary<string, object>(), false));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMP", tmp);
                ApiClient.Init("test-app", "test-secret", service.Url);
            }
        }
    }
}
