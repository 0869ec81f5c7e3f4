/*
 * Exposes the server's Testing endpoints as instance methods. Each builds a case-insensitive
 * sorted dictionary of named arguments, calls ApiClient.StaticApiCall with the path "Testing/"
 * followed by the method's own name and false as the last argument, and returns the ApiResult
 * untouched. The class has no fields, so an instance only groups the calls, and any number of them
 * may be made on one instance in any order. No method checks for null or a failed state, so
 * callers must inspect every result themselves.
 */
using System;
using System.Collections.Generic;
using WeltaLin;

namespace fax.Api {
	/// <summary>
	/// Unlike ShoppingApi, this class is not static, so a caller needs an instance even though
	/// nothing is stored in it.
	/// </summary>
	public class TestingApi {
		public ApiResult TestDoubleLists() {
			// Methods without parameters still send a new, empty dictionary rather than null, so
			// StaticApiCall receives a collection on every call.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestDoubleLists", param, false);
			return res;
		}


		public ApiResult ApiResultsExample() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/ApiResultsExample", param, false);
			return res;
		}


		/// <summary>
		/// Test Server Side Threading
		/// </summary>
		/// <param name="url">URL to call after specified delay</param>
		/// <param name="delay">Wait time in seconds</param>
		/// <param name="arguments">List of key/value pair arguments to be sent</param>
		public ApiResult TestServerSideTask(string url, int delay, IApiCallParam arguments) {
			// arguments is stored as one IApiCallParam value under the key "arguments", so its own
			// key/value pairs travel nested rather than merged into the top level. delay is boxed
			// as an int of seconds.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("url", url);
			param.Add("delay", delay);
			param.Add("arguments", arguments);

			var res = ApiClient.StaticApiCall("Testing/TestServerSideTask", param, false);
			return res;
		}

		/// <summary>
		/// Test Server Side Threading
		/// </summary>
		public ApiResult TestChangeLister() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestChangeLister", param, false);
			return res;
		}


		/// <summary>
		/// Test TADO Library
		/// </summary>
		public ApiResult TestADO() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestADO", param, false);
			return res;
		}


		/// <summary>
		/// Test Events
		/// </summary>
		public ApiResult VoxboneTest() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/VoxboneTest", param, false);
			return res;
		}


		/// <summary>
		/// test die case
		/// </summary>
		public ApiResult DieTest(string required_arg) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// A null required_arg is still added. SortedDictionary rejects null keys but accepts
			// null values, so the key stays present with a null value rather than being left out.
			param.Add("required_arg", required_arg);

			var res = ApiClient.StaticApiCall("Testing/DieTest", param, false);
			return res;
		}


		/// <summary>
		/// Test MysqlDate formatting
		/// </summary>
		public ApiResult DateTimeTest() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/DateTimeTest", param, false);
			return res;
		}


		/// <summary>
		/// Test Events
		/// </summary>
		public ApiResult EventTest() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/EventTest", param, false);
			return res;
		}


		/// <summary>
		/// test callback
		/// </summary>
		public ApiResult TestCallback(string user_uuid, string login_token, string event_type) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// The three identifiers are added as plain strings; nothing here checks that they
			// belong together.
			param.Add("user_uuid", user_uuid);
			param.Add("login_token", login_token);
			param.Add("event_type", event_type);

			var res = ApiClient.StaticApiCall("Testing/TestCallback", param, false);
			return res;
		}


		/// <summary>
		/// test number info parser
		/// </summary>
		public ApiResult TestNumberInfo() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestNumberInfo", param, false);
			return res;
		}


		/// <summary>
		/// Test Mime
		/// </summary>
		public ApiResult MimeTest() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/MimeTest", param, false);
			return res;
		}


		/// <summary>
		/// test mht is corrected when index set to negative
		/// </summary>
		public ApiResult TestMht() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestMht", param, false);
			return res;
		}


		/// <summary>
		/// List EST data
		/// </summary>
		public ApiResult ListEST(IApiCallParam zones) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// zones is nested as a single value, like the other IApiCallParam arguments in this
			// class.
			param.Add("zones", zones);

			var res = ApiClient.StaticApiCall("Testing/ListEST", param, false);
			return res;
		}


		public ApiResult GenerateNiceNumberDependencies() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/GenerateNiceNumberDependencies", param, false);
			return res;
		}


		/// <summary>
		/// test creating agent folder on drive. (set admin access)
		/// </summary>
		public ApiResult TestGoogleCreateFolder() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestGoogleCreateFolder", param, false);
			return res;
		}


		/// <summary>
		/// Even when the server reports an error, this returns the result instead of throwing,
		/// unlike ShoppingApi.ListAvailableItems.
		/// </summary>
		public ApiResult GenerateError() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/GenerateError", param, false);
			return res;
		}


		public ApiResult MemCacheInfo() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/MemCacheInfo", param, false);
			return res;
		}


		public ApiResult Foo() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/Foo", param, false);
			return res;
		}


		/// <summary>
		/// test welcome fax
		/// </summary>
		public ApiResult WelcomeFax(string number) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// number is kept as a string, so a leading zero or plus sign survives, which an
			// integer type would drop.
			param.Add("number", number);

			var res = ApiClient.StaticApiCall("Testing/WelcomeFax", param, false);
			return res;
		}


		/// <summary>
		/// test large fax upload
		/// </summary>
		public ApiResult TestLargeFax(string username, string password) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// The username and password go into the same dictionary as any other argument; how
			// they are transmitted is decided by ApiClient.
			param.Add("username", username);
			param.Add("password", password);

			var res = ApiClient.StaticApiCall("Testing/TestLargeFax", param, false);
			return res;
		}


		public ApiResult TestDidSetAddress() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestDidSetAddress", param, false);
			return res;
		}


		public ApiResult ReflectorTest() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/ReflectorTest", param, false);
			return res;
		}


		public ApiResult TestDocCommentParser() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestDocCommentParser", param, false);
			return res;
		}


		public ApiResult GetSlowqueriesLog() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			// Nothing is read from the reply here, so any log content stays inside the returned
			// ApiResult.
			var res = ApiClient.StaticApiCall("Testing/GetSlowqueriesLog", param, false);
			return res;
		}


		public ApiResult TestPdo() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestPdo", param, false);
			return res;
		}


		public ApiResult MigrateOldFiles(int limit) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// limit is boxed as an int. This method and MigrateOldFiles2 differ only in the
			// endpoint path they call.
			param.Add("limit", limit);

			var res = ApiClient.StaticApiCall("Testing/MigrateOldFiles", param, false);
			return res;
		}


		public ApiResult MigrateOldFiles2(int limit) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("limit", limit);

			var res = ApiClient.StaticApiCall("Testing/MigrateOldFiles2", param, false);
			return res;
		}


		public ApiResult WriteLogLines() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/WriteLogLines", param, false);
			return res;
		}


		public ApiResult RepairFileReferences(int limit, int start_at_file_id, bool auto_restart) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			// Because the dictionary sorts by key, it enumerates auto_restart, limit,
			// start_at_file_id in that order, regardless of the order of these Add calls.
			param.Add("limit", limit);
			param.Add("start_at_file_id", start_at_file_id);
			param.Add("auto_restart", auto_restart);

			var res = ApiClient.StaticApiCall("Testing/RepairFileReferences", param, false);
			return res;
		}


		public ApiResult TestDateTimeEx() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestDateTimeEx", param, false);
			return res;
		}

		public ApiResult PrepareEskerZoneData() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/PrepareEskerZoneData", param, false);
			return res;
		}


		public ApiResult TestPageThumbGeneration() {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Testing/TestPageThumbGeneration", param, false);
			return res;
		}


		/// <summary>
		/// Takes a single int limit, in the same way as the two migration calls.
		/// </summary>
		public ApiResult AdjustPayments_Mantis_8826(int limit) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("limit", limit);

			var res = ApiClient.StaticApiCall("Testing/AdjustPayments_Mantis_8826", param, false);
			return res;
		}
	}
}
