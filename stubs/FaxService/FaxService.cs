// Stand-in for the outside fax service and the geolocation service, which can't be had here.
// A small HttpListener server on 127.0.0.1 that answers the routes the program reaches, in the
// service's reply format, and keeps its state in plain XML files in a data folder.
// Usage: FaxService.exe PORT DATADIR (DATADIR is made from the data folder beside the exe when it is missing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace FaxService
{
    public class Request
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string FileName;
        public byte[] FileData;
        public XElement User;
        public string BaseUrl;

        public string this[string key]
        {
            get { string v; return Fields.TryGetValue(key, out v) ? v : ""; }
        }

        /// <summary>Values sent as key[sub]=v, by sub key.</summary>
        public Dictionary<string, string> Array(string key)
        {
            return Fields.Where(f => f.Key.StartsWith(key + "[")).ToDictionary(f => f.Key.Substring(key.Length + 1).TrimEnd(']'), f => f.Value);
        }
    }

    public class Reply
    {
        public string ContentType = "text/xml; charset=utf-8";
        public byte[] Body;
        public string FileName;
    }

    public class Service
    {
        static readonly string[] Public = { "Session/VerifyUser", "Session/VerifyFromIdentifier", "UserInfo/CreateUser", "Common/", "Error/", "xml/", "Shop" };
        readonly string _dataDir;
        readonly XElement _common;
        readonly XDocument _state;
        readonly object _lock = new object();

        public Service(string dataDir)
        {
            _dataDir = dataDir;
            _common = XElement.Load(Path.Combine(dataDir, "common.xml"));
            _state = XDocument.Load(Path.Combine(dataDir, "state.xml"));
        }

        public static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("FaxService listening on 127.0.0.1:" + args[0] + ", data in " + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>Serves on 127.0.0.1:port until the listener is stopped.</summary>
        public static HttpListener Start(string port, string data)
        {
            if (!Directory.Exists(data))
                Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Service).Assembly.CodeBase).LocalPath), "data"), data);
            Service service = new Service(data);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new System.Threading.Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    System.Threading.ThreadPool.QueueUserWorkItem(o => service.Serve(context));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        void Serve(HttpListenerContext context)
        {
            Reply reply;
            string route = context.Request.Url.AbsolutePath.Trim('/');
            // a call that may change what a cached list holds tells the client to drop its cache
            if (!Regex.IsMatch(route, "/(List|Get|Has)"))
                context.Response.AddHeader("X-Clear-Cache", "1");
            try
            {
                Request request = Read(context.Request);
                request.BaseUrl = "http://" + context.Request.Url.Authority + "/";
                lock (_lock)
                {
                    reply = Handle(route, request);
                    _state.Save(Path.Combine(_dataDir, "state.xml"));
                }
            }
            catch (Exception ex)
            {
                reply = Fail("server_error", ex.Message);
            }
            context.Response.ContentType = reply.ContentType;
            if (reply.FileName != null)
                context.Response.AddHeader("Content-Disposition", "attachment; filename=" + reply.FileName);
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }

        static Request Read(HttpListenerRequest http)
        {
            Request request = new Request();
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                http.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(type.IndexOf("boundary=") + 9));
                List<int> starts = new List<int>();
                for (int i = 0; i <= body.Length - boundary.Length; i++)
                    if (body.Skip(i).Take(boundary.Length).SequenceEqual(boundary)) { starts.Add(i); i += boundary.Length; }
                for (int p = 0; p + 1 < starts.Count; p++)
                {
                    int begin = starts[p] + boundary.Length + 2;
                    int end = starts[p + 1] - 2;
                    string part = Encoding.UTF8.GetString(body, begin, end - begin);
                    int headerEnd = part.IndexOf("\r\n\r\n");
                    string headers = part.Substring(0, headerEnd);
                    string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                    Match file = Regex.Match(headers, "filename=\"([^\"]*)\"");
                    int dataStart = begin + Encoding.UTF8.GetByteCount(part.Substring(0, headerEnd + 4));
                    if (file.Success)
                    {
                        request.FileName = file.Groups[1].Value;
                        request.FileData = body.Skip(dataStart).Take(end - dataStart).ToArray();
                    }
                    else
                        request.Fields[name] = Encoding.UTF8.GetString(body, dataStart, end - dataStart);
                }
            }
            else
            {
                string text = Encoding.UTF8.GetString(body) + "&" + http.Url.Query.TrimStart('?');
                foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    string key = HttpUtility.UrlDecode(kv[0]);
                    string value = kv.Length > 1 ? HttpUtility.UrlDecode(kv[1]) : "";
                    // arrays come as key[]=v: number them
                    if (key.EndsWith("[]"))
                        key = key.Substring(0, key.Length - 2) + "[" + request.Fields.Keys.Count(k => k.StartsWith(key.Substring(0, key.Length - 1))) + "]";
                    request.Fields[key] = value;
                }
            }
            return request;
        }

        public Reply Handle(string route, Request r)
        {
            if (route == "xml" || route.StartsWith("xml/"))
                return Xml(new XElement("Response", new XElement("CountryCode", (string)_common.Element("geo").Attribute("CountryCode"))));
            r.User = Users.FirstOrDefault(u => r["user_token"] != "" && (string)u.Attribute("token") == r["user_token"]);
            if (r.User == null && !Public.Any(p => route.StartsWith(p)))
                return Fail("invalid_token", "Please log in.");
            switch (route)
            {
                case "Session/VerifyUser": return VerifyUser(r);
                case "Session/VerifyFromIdentifier": return VerifyFromIdentifier(r);
                case "Session/CreateLoginIdentifier": return CreateLoginIdentifier(r);
                case "Session/ReloadUser": return UserReply(r.User, false);
                case "Session/Logout": r.User.SetAttributeValue("token", null); return Ok();
                case "UserInfo/CreateUser": return CreateUser(r);
                case "UserInfo/HasPlan": return Ok(new XElement("User", new XAttribute("HasPlan", "none")));
                case "UserInfo/GetCultureInfo": return CultureInfoReply(r.User);
                case "UserInfo/SetProfileProperties": return SetProfileProperties(r);
                case "UserInfo/GetNotifySettings": return NotifySettings(r.User);
                case "UserInfo/SetNotifyProviderSettings": return SetNotifyProvider(r);
                case "UserInfo/SetGlobalNotifySettings": return SetGlobalNotify(r);
                case "UserInfo/SendMessage": return SendMessage(r);
                case "UserInfo/ListCovers": return Ok(new XElement("Covers", _common.Element("Covers").Elements().Select(c => new XElement(c))));
                case "Common/ListStrings": return ListStrings(r);
                case "Common/ListVersions": return Ok(XElement.Load(Path.Combine(_dataDir, "versions.xml")).Elements().ToArray());
                case "Common/ListCountries": return Ok(new XElement(_common.Element("CountryList")));
                case "Common/ListLanguages": return Ok(new XElement(_common.Element("LanguagesList")));
                case "Common/ListCurrencies": return Ok(new XElement(_common.Element("CurrencyList")));
                case "Common/ListTimezones": return ListTimezones(r);
                case "Common/GetPagePreview": return Png(int.Parse(r["max_width"]), int.Parse(r["max_height"]), r["uuid"] + ".png");
                case "Common/GetFile": return GetFile(r);
                case "OnlineStorage/GetProviderLogo": return Png(int.Parse(r["size"]), int.Parse(r["size"]), r["provider"] + ".png");
                case "Error/LogError": _state.Root.Add(new XElement("error", new XAttribute("code", r["code"]), new XAttribute("data", r["data"]), r["message"])); return Ok();
                case "Contacts/ListContacts": return Ok(new XElement("Contacts", Contacts(r.User).Select(c => new XElement(c))));
                case "Contacts/AddContact": return AddContact(r);
                case "Contacts/UpdateContact": return UpdateContact(r);
                case "Contacts/DeleteContact": return DeleteContact(r);
                case "NumberInfo/GetPagePrice": return GetPagePrice(r);
                case "NumberInfo/GetNumberInfo": return GetNumberInfo(r);
                case "FaxJob/Create": return CreateJob(r);
                case "FaxJob/AddRecipient": return AddRecipient(r);
                case "FaxJob/RemoveRecipient": return RemoveFromJob(r, "recipient", "number", Digits(r["number"]));
                case "FaxJob/AddFile": return AddFile(r);
                case "FaxJob/RemoveFile": return RemoveFromJob(r, "file", "file_uuid", r["file_uuid"]);
                case "FaxJob/SetCover": return SetCover(r);
                case "FaxJob/GetFaxState": return JobReply(r.User);
                case "FaxJob/Send": return Send(r);
                case "FaxJob/Cancel": return Cancel(r);
                case "FaxHistory/ListInboxFaxes": return ListFaxes(r, "InboxFaxes", "inbox");
                case "FaxHistory/ListOutboxFaxes": return ListFaxes(r, "OutboxFaxes", "outbox");
                case "FaxHistory/ListSentFaxes": return ListFaxes(r, "SentFaxes", "sent");
                case "FaxHistory/ListTrash": return ListFaxes(r, "Trash", "trash");
                case "FaxHistory/ListFaxNotes": return ListFaxNotes(r);
                case "OnlineStorage/ListProviders": return ListProviders(r);
                case "OnlineStorage/Authorize": return Authorize(r);
                case "OnlineStorage/Authenticate": return Authenticate(r);
                case "OnlineStorage/DropAuthentication": Storage(r).SetAttributeValue("authenticated", "0"); return Ok();
                case "OnlineStorage/ListFolderContents": return ListFolderContents(r);
                case "FaxJob/AddFileFromOnlineStorage": return AddFileFromOnlineStorage(r);
                case "Shopping/AddCreditToSandboxUser": return AddCredit(r);
                case "Shopping/GetShopLink": return Ok(new XElement("ShopLink", new XAttribute("url", r.BaseUrl + "Shop?type=" + Uri.EscapeDataString(r["type"]) + "&product=" + Uri.EscapeDataString(r["product"]))));
                // billing is not rebuilt: the shop page sells nothing
                case "Shop": return new Reply { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes("<html><body>The shop is not part of this stand-in; no credit can be bought here.</body></html>") };
            }
            return Fail("unknown_route", "Unknown route " + route);
        }

        #region replies
        static Reply Xml(XElement root)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)) };
        }

        public static Reply Ok(params XElement[] data)
        {
            return Xml(new XElement("response", new XElement("result", new XElement("code", "success")), data));
        }

        public static Reply Fail(string code, string message)
        {
            return Xml(new XElement("response", new XElement("result", new XElement("code", code), new XElement("message", message), new XElement("type", "error"))));
        }

        static Reply Png(int width, int height, string name)
        {
            using (Bitmap page = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
            using (Graphics g = Graphics.FromImage(page))
            using (MemoryStream stream = new MemoryStream())
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Gray, 0, 0, page.Width - 1, page.Height - 1);
                page.Save(stream, ImageFormat.Png);
                return new Reply { ContentType = "image/png", Body = stream.ToArray(), FileName = name };
            }
        }
        #endregion

        #region users
        IEnumerable<XElement> Users { get { return _state.Root.Elements("user"); } }

        static string Now { get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); } }

        static string NewUuid() { return Guid.NewGuid().ToString(); }

        Reply UserReply(XElement user, bool withToken)
        {
            List<XElement> data = new List<XElement>();
            if (withToken)
            {
                user.SetAttributeValue("token", NewUuid());
                data.Add(new XElement("UserToken", new XAttribute("token", (string)user.Attribute("token"))));
            }
            data.Add(new XElement("User", new XAttribute("username", (string)user.Attribute("username")), new XAttribute("name", (string)user.Attribute("name")),
                new XAttribute("email", (string)user.Attribute("email")), new XAttribute("credit", (string)user.Attribute("credit")), new XAttribute("free_credit", "0"),
                new XAttribute("inactive_credit", "0"), new XAttribute("created", (string)user.Attribute("created"))));
            data.Add(new XElement("UserRights", new XElement("right", new XAttribute("name", "see_credit"), new XAttribute("allowed", "1")),
                new XElement("right", new XAttribute("name", "buy_credit"), new XAttribute("allowed", "1"))));
            return Ok(data.ToArray());
        }

        Reply VerifyUser(Request r)
        {
            XElement user = Users.FirstOrDefault(u => (string)u.Attribute("username") == r["username"]);
            if (user == null || (string)user.Attribute("password") != r["password"])
                return Fail("user_not_found", "Wrong user name or password.");
            return UserReply(user, true);
        }

        Reply CreateLoginIdentifier(Request r)
        {
            string identifier = NewUuid();
            r.User.SetAttributeValue("identifier", identifier);
            return Ok(new XElement("LoginIdentifier", new XAttribute("identifier", identifier)));
        }

        Reply VerifyFromIdentifier(Request r)
        {
            XElement user = Users.FirstOrDefault(u => r["identifier"] != "" && (string)u.Attribute("identifier") == r["identifier"]);
            if (user == null)
                return Fail("invalid_identifier", "The login has expired.");
            return UserReply(user, true);
        }

        Reply CreateUser(Request r)
        {
            if (r["username"] == "" || r["password"] == "" || r["name"] == "")
                return Fail("missing_field", "Name, e-mail and password are required.");
            if (Users.Any(u => (string)u.Attribute("username") == r["username"]))
                return Fail("user_email_already_exist", "A user with this e-mail already exists.");
            XElement user = new XElement("user", new XAttribute("username", r["username"]), new XAttribute("password", r["password"]),
                new XAttribute("name", r["name"]), new XAttribute("email", r["email"]), new XAttribute("credit", "0"), new XAttribute("created", Now),
                new XAttribute("chosen_culture", Offered(r["culture"])), new XAttribute("chosen_currency", "EUR"),
                new XAttribute("chosen_timezone", "Europe/Berlin"));
            _state.Root.Add(user);
            return UserReply(user, true);
        }

        /// <summary>The language when the languages list offers it, else English</summary>
        string Offered(string culture)
        {
            return _common.Element("LanguagesList").Elements().Any(l => (string)l.Attribute("code") == culture) ? culture : "en";
        }

        Reply AddCredit(Request r)
        {
            decimal credit = decimal.Parse((string)r.User.Attribute("credit"), CultureInfo.InvariantCulture) + decimal.Parse(r["amount"], CultureInfo.InvariantCulture);
            r.User.SetAttributeValue("credit", credit.ToString(CultureInfo.InvariantCulture));
            return Ok();
        }

        Reply CultureInfoReply(XElement user)
        {
            CultureInfo culture = CultureInfo.GetCultureInfo((string)user.Attribute("chosen_culture"));
            string code = (string)user.Attribute("chosen_currency");
            string symbol = new Dictionary<string, string> { { "EUR", "€" }, { "USD", "$" }, { "GBP", "£" } }[code];
            NumberFormatInfo n = culture.NumberFormat;
            DateTimeFormatInfo d = culture.DateTimeFormat;
            string region = culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name).Name : culture.Name;
            return Ok(new XElement("CultureInfo", new XAttribute("Code", culture.Name),
                new XElement("CurrencyFormat", new XAttribute("DecimalDigits", 2), new XAttribute("DecimalSeparator", n.CurrencyDecimalSeparator),
                    new XAttribute("GroupSeparator", n.CurrencyGroupSeparator), new XAttribute("Symbol", symbol),
                    new XAttribute("PositiveFormat", culture.TwoLetterISOLanguageName == "en" ? "S%v" : "%v S"),
                    new XAttribute("NegativeFormat", culture.TwoLetterISOLanguageName == "en" ? "-S%v" : "-%v S"), new XAttribute("Code", code)),
                new XElement("NumberFormat"), new XElement("PercentFormat"),
                new XElement("RegionInfo", new XAttribute("Code", new RegionInfo(region).TwoLetterISORegionName)),
                new XElement("DateTimeFormat", new XAttribute("ShortDatePattern", d.ShortDatePattern), new XAttribute("ShortTimePattern", d.ShortTimePattern),
                    new XAttribute("AM", d.AMDesignator), new XAttribute("PM", d.PMDesignator))));
        }

        Reply SetProfileProperties(Request r)
        {
            Dictionary<string, string> properties = r.Array("properties");
            if (r["profile"] == "user" && properties.ContainsKey("mobile") && !Regex.IsMatch(properties["mobile"], @"^\+?\d{6,15}$"))
                return Fail("invalid_mobile_number", "The mobile number is not valid.");
            foreach (KeyValuePair<string, string> p in properties)
                r.User.SetAttributeValue(r["profile"] == "user" ? p.Key : r["profile"] + "_" + p.Key, p.Key == "chosen_culture" ? Offered(p.Value) : p.Value);
            return Ok();
        }

        Reply NotifySettings(XElement user)
        {
            XElement[] providers = new[] { "mail", "skype", "sms" }.Select(p =>
            {
                XElement saved = user.Elements("notify").FirstOrDefault(n => (string)n.Attribute("provider") == p);
                string recipient = p == "mail" ? (string)user.Attribute("email") : p == "skype" ? (string)user.Attribute("skype_handle") : (string)user.Attribute("mobile");
                return new XElement("provider", new XAttribute("provider", p), new XAttribute("usage_ok", string.IsNullOrEmpty(recipient) ? "0" : "1"),
                    new XAttribute("recipient", recipient ?? ""),
                    new[] { "success", "failure", "inbox", "group" }.Select(k => new XAttribute(k, saved == null ? "0" : (string)saved.Attribute(k))));
            }).ToArray();
            return Ok(new XElement("Providers", providers), new XElement("Global",
                new XAttribute("single_notification_limit", (string)user.Attribute("single_notification_limit") ?? "10"),
                new XAttribute("attach_transmission_report", (string)user.Attribute("attach_transmission_report") ?? "0"),
                new XAttribute("max_attachment_size_mb", (string)user.Attribute("max_attachment_size_mb") ?? "5")));
        }

        Reply SetNotifyProvider(Request r)
        {
            r.User.Elements("notify").Where(n => (string)n.Attribute("provider") == r["provider"]).Remove();
            r.User.Add(new XElement("notify", new XAttribute("provider", r["provider"]),
                new[] { "success", "failure", "inbox", "group" }.Select(k => new XAttribute(k, r[k]))));
            return Ok();
        }

        Reply SetGlobalNotify(Request r)
        {
            foreach (string key in new[] { "single_notification_limit", "attach_transmission_report", "max_attachment_size_mb" })
                r.User.SetAttributeValue(key, r[key]);
            return Ok();
        }

        Reply SendMessage(Request r)
        {
            if (r["recipient"] == "")
                return Fail("missing_recipient", "No recipient is set.");
            // messaging is an outside service: the message is stored, not sent
            _state.Root.Add(new XElement("message", new XAttribute("username", (string)r.User.Attribute("username")),
                new XAttribute("type", r["type"]), new XAttribute("recipient", r["recipient"]), new XAttribute("subject", r["subject"]), r["body"]));
            return Ok();
        }
        #endregion

        #region common
        Reply ListStrings(Request r)
        {
            string culture = r["culture"];
            string dir = Path.Combine(_dataDir, "strings");
            string file = new[] { culture, culture.Split('-')[0], "en" }.Select(c => Path.Combine(dir, c + ".xml")).First(File.Exists);
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (XElement setting in XElement.Load(file).Elements("setting"))
                foreach (XAttribute a in setting.Attributes())
                    strings[a.Name.LocalName] = a.Value;
            IEnumerable<string> ids = r.Array("ids").Values;
            return Ok(new XElement("Strings", ids.Where(strings.ContainsKey).Select(id => new XElement("string", new XAttribute("id", id), new XAttribute("content", strings[id])))));
        }

        Reply ListTimezones(Request r)
        {
            string chosen = r.User == null ? "" : (string)r.User.Attribute("chosen_timezone");
            return Ok(new XElement("TimezonesList", _common.Element("TimezonesList").Elements().Select(t =>
                new XElement(t.Name, t.Attributes(), new XAttribute("is_user_timezone", (string)t.Attribute("name") == chosen ? "1" : "0")))));
        }

        Reply GetFile(Request r)
        {
            XElement cover = _common.Element("Covers").Elements().FirstOrDefault(c => (string)c.Attribute("preview_uuid") == r["file_uuid"]);
            string path = Path.Combine(_dataDir, "files", r["file_uuid"]);
            if (cover != null)
                return Png(420, 594, r["file_uuid"] + ".png");
            if (!File.Exists(path))
                return Fail("file_not_found", "No such file.");
            return new Reply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(path), FileName = r["file_uuid"] };
        }
        #endregion

        #region contacts and numbers
        IEnumerable<XElement> Contacts(XElement user) { return user.Elements("Contact"); }

        static string Digits(string number) { return new string(number.Where(char.IsDigit).ToArray()); }

        XElement PriceOf(string number)
        {
            string digits = Digits(number);
            if (digits.Length < 6)
                return null;
            return _common.Element("prices").Elements().Where(p => digits.StartsWith((string)p.Attribute("prefix")))
                .OrderByDescending(p => ((string)p.Attribute("prefix")).Length).FirstOrDefault();
        }

        static string Formatted(string number) { return "+" + Digits(number); }

        Reply AddContact(Request r)
        {
            Dictionary<string, string> data = r.Array("contact_data");
            if (PriceOf(data["fax"]) == null)
                return Fail("invalid_fax_number", "The fax number is not valid.");
            XElement contact = new XElement("Contact", new XAttribute("uuid", NewUuid()), new XAttribute("formatted_number", Formatted(data["fax"])), new XAttribute("name", data["name"]));
            r.User.Add(contact);
            return Ok(new XElement(contact));
        }

        Reply UpdateContact(Request r)
        {
            XElement contact = Contacts(r.User).FirstOrDefault(c => (string)c.Attribute("uuid") == r["contact_uuid"]);
            if (contact == null)
                return Fail("contact_not_found", "No such contact.");
            Dictionary<string, string> data = r.Array("contact_data");
            contact.SetAttributeValue("formatted_number", Formatted(data["fax"]));
            contact.SetAttributeValue("name", data["name"]);
            return Ok(new XElement(contact));
        }

        Reply DeleteContact(Request r)
        {
            XElement contact = Contacts(r.User).FirstOrDefault(c => (string)c.Attribute("uuid") == r["contact_uuid"]);
            if (contact == null)
                return Fail("contact_not_found", "No such contact.");
            contact.Remove();
            return Ok();
        }

        Reply GetPagePrice(Request r)
        {
            XElement price = PriceOf(r["faxnumber"]);
            if (price == null)
                return Fail("invalid_fax_number", "The fax number is not valid.");
            return Ok(new XElement("Price", new XAttribute("formatted_number", Formatted(r["faxnumber"])), price.Attribute("price_source"),
                price.Attribute("priceperpage"), price.Attribute("priceperpage_proplan")));
        }

        Reply GetNumberInfo(Request r)
        {
            XElement price = PriceOf(r["faxnumber"]);
            if (price == null)
                return Fail("invalid_fax_number", "The fax number is not valid.");
            return Ok(new XElement("NumberInfo", price.Attribute("country_code")));
        }
        #endregion

        #region fax jobs
        XElement Job(XElement user) { return user.Element("job"); }

        Reply JobReply(XElement user)
        {
            XElement job = Job(user);
            if (job == null)
                return Fail("no_fax", "There is no fax in progress.");
            return Ok(new XElement("FaxContainer", new XAttribute("uuid", (string)job.Attribute("uuid")), new XAttribute("created", (string)job.Attribute("created")),
                new XAttribute("price", Price(job).ToString(CultureInfo.InvariantCulture)), new XAttribute("state", (string)job.Attribute("state"))));
        }

        decimal Price(XElement job)
        {
            int pages = job.Elements("file").Sum(f => (int)f.Attribute("pages"));
            return job.Elements("recipient").Sum(rc => pages * decimal.Parse((string)PriceOf((string)rc.Attribute("number")).Attribute("priceperpage"), CultureInfo.InvariantCulture));
        }

        Reply CreateJob(Request r)
        {
            r.User.Elements("job").Remove();
            r.User.Add(new XElement("job", new XAttribute("uuid", NewUuid()), new XAttribute("created", Now), new XAttribute("state", "editing")));
            return JobReply(r.User);
        }

        Reply AddRecipient(Request r)
        {
            XElement job = Job(r.User);
            if (job == null)
                return Fail("no_fax", "There is no fax in progress.");
            XElement price = PriceOf(r["number"]);
            if (price == null)
                return Fail("invalid_fax_number", "The fax number is not valid.");
            string number = Digits(r["number"]);
            job.Elements("recipient").Where(rc => (string)rc.Attribute("number") == number).Remove();
            XElement recipient = new XElement("recipient", new XAttribute("uuid", NewUuid()), new XAttribute("number", number), new XAttribute("name", r["name"]));
            job.Add(recipient);
            return Ok(new XElement("FaxRecipient", recipient.Attribute("uuid"), new XAttribute("country", (string)price.Attribute("country_code"))));
        }

        Reply RemoveFromJob(Request r, string kind, string key, string value)
        {
            XElement job = Job(r.User);
            XElement item = job == null ? null : job.Elements(kind).FirstOrDefault(e => (string)e.Attribute(key) == value);
            if (item == null)
                return Fail("not_found", "It is not in the fax.");
            item.Remove();
            return Ok();
        }

        /// <summary>A PDF's pages are counted; any other file is one page.</summary>
        public static int CountPages(byte[] data)
        {
            string text = Encoding.ASCII.GetString(data);
            if (!text.StartsWith("%PDF"))
                return 1;
            return Math.Max(1, Regex.Matches(text, @"/Type\s*/Page(?!s)").Count);
        }

        Reply AddFile(Request r)
        {
            XElement job = Job(r.User);
            if (job == null)
                return Fail("no_fax", "There is no fax in progress.");
            if (r.FileData == null)
                return Fail("no_file", "No file was uploaded.");
            string uuid = NewUuid();
            Directory.CreateDirectory(Path.Combine(_dataDir, "files"));
            File.WriteAllBytes(Path.Combine(_dataDir, "files", uuid), r.FileData);
            string name = r["filename"] == "" ? r.FileName : r["filename"];
            string mime = MimeMapping.GetMimeMapping(name);
            XElement file = new XElement("file", new XAttribute("file_uuid", uuid), new XAttribute("name", name), new XAttribute("mimetype", mime),
                new XAttribute("pages", CountPages(r.FileData)), new XAttribute("origin", r["origin"]));
            job.Add(file);
            return Ok(new XElement("FaxContainerFile", file.Attribute("file_uuid"), file.Attribute("name"), file.Attribute("mimetype")));
        }

        Reply SetCover(Request r)
        {
            XElement job = Job(r.User);
            if (job == null)
                return Fail("no_fax", "There is no fax in progress.");
            job.SetAttributeValue("cover", r["template_id"]);
            job.SetAttributeValue("cover_text", r["text"]);
            return Ok();
        }

        Reply Send(Request r)
        {
            XElement job = Job(r.User);
            if (job == null || (string)job.Attribute("state") == "in_queue")
                return Fail("no_fax", "There is no fax in progress.");
            if (!job.Elements("recipient").Any() || !job.Elements("file").Any())
                return Fail("fax_incomplete", "A fax needs a recipient and a file.");
            decimal price = Price(job);
            decimal credit = decimal.Parse((string)r.User.Attribute("credit"), CultureInfo.InvariantCulture);
            if (credit < price)
            {
                job.SetAttributeValue("state", "not_enough_credit");
                return Fail("not_enough_credit", "You have not enough credit to send this fax.");
            }
            r.User.SetAttributeValue("credit", (credit - price).ToString(CultureInfo.InvariantCulture));
            int pages = job.Elements("file").Sum(f => (int)f.Attribute("pages"));
            foreach (XElement recipient in job.Elements("recipient"))
            {
                string number = (string)recipient.Attribute("number");
                decimal each = pages * decimal.Parse((string)PriceOf(number).Attribute("priceperpage"), CultureInfo.InvariantCulture);
                r.User.Add(new XElement("fax", new XAttribute("uuid", NewUuid()), new XAttribute("box", "outbox"), new XAttribute("state", "in_queue"),
                    new XAttribute("formatted_number", Formatted(number)), new XAttribute("name", (string)recipient.Attribute("name")),
                    new XAttribute("pages", pages), new XAttribute("price", each.ToString(CultureInfo.InvariantCulture)), new XAttribute("created", Now),
                    new XAttribute("file_uuid", (string)job.Element("file").Attribute("file_uuid"))));
                XElement inbox = _common.Element("inboxes").Elements().FirstOrDefault(i => (string)i.Attribute("number") == number);
                XElement owner = inbox == null ? null : Users.FirstOrDefault(u => (string)u.Attribute("username") == (string)inbox.Attribute("username"));
                if (owner != null)
                    owner.Add(new XElement("fax", new XAttribute("uuid", NewUuid()), new XAttribute("box", "inbox"), new XAttribute("formatted_number", Formatted(number)),
                        new XAttribute("sender", "+" + Digits((string)r.User.Attribute("username"))), new XAttribute("sendername", (string)r.User.Attribute("name")),
                        new XAttribute("pages", pages), new XAttribute("received", Now), new XAttribute("read_at", ""),
                        new XAttribute("file_uuid", (string)job.Element("file").Attribute("file_uuid"))));
            }
            job.SetAttributeValue("state", "in_queue");
            return Ok();
        }

        Reply Cancel(Request r)
        {
            XElement job = Job(r.User);
            if (job == null || (string)job.Attribute("uuid") != r["uuid"])
                return Fail("no_fax", "There is no such fax in progress.");
            job.Remove();
            return Ok();
        }
        #endregion

        #region online storage
        // The storage providers are outside services: each user holds a copy of the providers,
        // folders and files of common.xml, and their sign-in is not rebuilt.
        IEnumerable<XElement> Storages(XElement user)
        {
            if (!user.Elements("storage").Any())
                user.Add(_common.Element("storages").Elements().Select(e => new XElement(e)));
            return user.Elements("storage");
        }

        XElement Storage(Request r)
        {
            return Storages(r.User).First(s => (string)s.Attribute("provider") == r["provider"]);
        }

        Reply ListProviders(Request r)
        {
            return Ok(new XElement("Providers", Storages(r.User).Select(s => new XElement("provider", new XAttribute("name", (string)s.Attribute("provider")),
                new XAttribute("title_override", (string)s.Attribute("title")), s.Attribute("authenticated"), s.Attribute("auth_type"),
                new XAttribute("auth_url", r.BaseUrl + "OnlineStorage/Authorize?provider=" + (string)s.Attribute("provider") + "&user_token=" + r["user_token"])))));
        }

        /// <summary>The provider's sign-in page: a visit authorizes the service for the user.</summary>
        Reply Authorize(Request r)
        {
            Storage(r).SetAttributeValue("authenticated", "1");
            return new Reply { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes("<html><body>Authorized. You can close this window.</body></html>") };
        }

        Reply Authenticate(Request r)
        {
            XElement storage = Storage(r);
            if ((string)storage.Attribute("username") != r["username"] || (string)storage.Attribute("password") != r["password"])
                return Fail("authentication_failed", "Wrong user name or password.");
            storage.SetAttributeValue("authenticated", "1");
            return Ok();
        }

        Reply ListFolderContents(Request r)
        {
            XElement storage = Storage(r);
            if ((string)storage.Attribute("authenticated") != "1")
                return Fail("not_authenticated", "Please authorize access to your storage.");
            XElement folder = r["folder"] == "" ? storage : storage.Descendants("folder").FirstOrDefault(f => (string)f.Attribute("uuid") == r["folder"]);
            if (folder == null)
                return Fail("folder_not_found", "No such folder.");
            return Ok(new XElement("FolderContents", folder.Elements().Select(e => new XElement("entry", new XAttribute("type", e.Name.LocalName), e.Attribute("uuid"), e.Attribute("name")))));
        }

        Reply AddFileFromOnlineStorage(Request r)
        {
            XElement storage = Storage(r);
            XElement stored = storage.Descendants("file").FirstOrDefault(f => (string)f.Attribute("uuid") == r["uuid"]);
            if ((string)storage.Attribute("authenticated") != "1" || stored == null)
                return Fail("file_not_found", "No such file in the storage.");
            r.FileData = File.ReadAllBytes(Path.Combine(_dataDir, "files", (string)stored.Attribute("data")));
            r.Fields["filename"] = (string)stored.Attribute("name");
            r.Fields["origin"] = r["provider"];
            return AddFile(r);
        }
        #endregion

        #region history
        Reply ListFaxes(Request r, string list, string box)
        {
            // a queued fax in the outbox is sent on the next look at another list; one waiting for later stays
            foreach (XElement queued in r.User.Elements("fax").Where(f => box != "outbox" && (string)f.Attribute("state") == "in_queue").ToList())
            {
                queued.SetAttributeValue("box", "sent");
                queued.SetAttributeValue("state", "success");
                queued.SetAttributeValue("sent", Now);
            }
            int page = Math.Max(1, int.Parse(r["current_page"] == "" ? "1" : r["current_page"]));
            int size = int.Parse(r["items_per_page"] == "" ? "15" : r["items_per_page"]);
            IEnumerable<XElement> faxes = r.User.Elements("fax").Where(f => (string)f.Attribute("box") == box || (box == "trash" && (string)f.Attribute("deleted") == "1"));
            return Ok(new XElement(list, faxes.Reverse().Skip((page - 1) * size).Take(size).Select(f => new XElement("fax", f.Attributes()))));
        }

        Reply ListFaxNotes(Request r)
        {
            XElement fax = r.User.Elements("fax").FirstOrDefault(f => (string)f.Attribute("uuid") == r["fax_uuid"]);
            return Ok(new XElement("FaxNotes", fax == null ? null : fax.Elements("note").Reverse().Select(n => new XElement("note", new XAttribute("note", n.Value)))));
        }
        #endregion
    }
}
