/*
 * Wraps the server's Shopping endpoints. Each static method puts its arguments into a
 * case-insensitive sorted dictionary keyed by the server's parameter names and hands it, with a
 * "Shopping/..." path, to ApiClient.StaticApiCall. No state is kept between calls, so they may be
 * made in any order. Only ListAvailableItems inspects the reply, retrying on null and turning
 * failures into exceptions; every other method returns the raw result for the caller to check. The
 * three fax-in lookups pass true as the last StaticApiCall argument where the rest pass false.
 */
using System;
using System.Collections.Generic;
using WeltaLin;
using fax.Classes.Misc;

namespace fax.Api {
	public static class ShoppingApi {

		/// <summary>
		/// Retrieve list of available items to buy
		/// </summary>
		public static ApiList ListAvailableItems() {
			// The comparer matches keys regardless of case, so adding two keys that differ only in
			// case throws ArgumentException. The dictionary also enumerates keys in sorted order,
			// whatever order they were added in.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			var res = ApiClient.StaticApiCall("Shopping/ListAvailableItems", param, false);

			// если ответ сервера null, делаем еще 3 попытки:
			if (res == null) {
				// Before retrying, the null reply is reported once through
				// AppUtility.SendErrorMessage, with the method name and the cause.
				string debugMessage = "" +
					"file: fax.Api.ShoppingApi.cs\n" +
					"function: public static ApiList ListAvailableItems()\n" +
					"cause: res == null\n" +
					"line: 19\n";

				AppUtility.SendErrorMessage(debugMessage, "");

				// Up to three further attempts reuse the same dictionary with no pause between
				// them, so there are at most four calls in total. For example, if the first two
				// retries return null and the third succeeds, the loop breaks at i = 2 after the
				// fourth call.
				for (int i = 0; i < 3; i++) {
					res = ApiClient.StaticApiCall("Shopping/ListAvailableItems", param, false);
					if (res != null)
						break;
				}

				// если и после 3 попыток получения валидного ответа нету, то выбрасываем ИСКЛЮЧЕНИЕ:
				if (res == null)
					throw new Exception(LanguageConstStrings.Current["TXT_ERROR_LISTPLANS_INCORRECT_RESPONCE"]);
			}

			// Reached only with a non-null result. A reply that arrived but reports a non-Success
			// state still fails, using the server's own error message as the exception text. On
			// success, the list stored under the "CreditPacks" key is returned.
			if (res.State != ApiResultState.Success)
				throw new Exception(res.ErrorMessage);

			// если ошибок нету, то возвращаем результат
			return res.GetList("CreditPacks");
		}


		/// <summary>
		/// Uses the StaticApiCall overload that takes the dictionary before the path and returns a
		/// DownloadedFile instead of an ApiResult. payment_uuid is stored as given, even when null.
		/// </summary>
		public static DownloadedFile GetInvoice(string payment_uuid) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
			{{"payment_uuid", payment_uuid}};

			var res = ApiClient.StaticApiCall(param, "Shopping/GetInvoice", false);
			return res;
		}


		/// <summary>
		/// pay is boxed into the object-valued dictionary as a bool, not turned into text; its
		/// encoding is left to ApiClient.
		/// </summary>
		public static ApiResult GetShopLink(string type, string product, bool pay) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("type", type);
			param.Add("product", product);
			param.Add("pay", pay);

			var res = ApiClient.StaticApiCall("Shopping/GetShopLink", param, false);
			return res;
		}

		/// <summary>
		/// Here shop_user_id is a string, while HandleOrderRefund takes it as an int. items and
		/// orderdata are IApiCallParam values nested inside the dictionary, and the result comes
		/// back unchecked.
		/// </summary>
		public static ApiResult HandleOrderSuccess(string shop_user_id, int order_id, IApiCallParam items,
			IApiCallParam orderdata, string filedata) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("shop_user_id", shop_user_id);
			param.Add("order_id", order_id);
			param.Add("items", items);
			param.Add("orderdata", orderdata);
			param.Add("filedata", filedata);

			var res = ApiClient.StaticApiCall("Shopping/HandleOrderSuccess", param, false);
			return res;
		}

		public static ApiResult HandleOrderRefund(int shop_user_id, int order_id, IApiCallParam items) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("shop_user_id", shop_user_id);
			param.Add("order_id", order_id);
			param.Add("items", items);

			var res = ApiClient.StaticApiCall("Shopping/HandleOrderRefund", param, false);
			return res;
		}

		/// <summary>
		/// Выводит страны, в которых мы предоставляеи номера для приема факсов
		/// </summary>
		public static ApiResult ListFaxInCountries() {
			// Sends an empty dictionary and passes true as the third StaticApiCall argument, like
			// the other two fax-in lookups.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

			var res = ApiClient.StaticApiCall("Shopping/ListFaxInCountries", param, true);
			return res;
		}

		/// <summary>
		/// Выводит областные коды с доступными номерами для приема факсов
		/// </summary>
		public static ApiResult ListFaxInAreacodes(string country_code, string state) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("country_code", country_code);
			param.Add("state", state);

			var res = ApiClient.StaticApiCall("Shopping/ListFaxInAreacodes", param, true);
			return res;
		}

		/// <summary>
		/// Проверяет валидность адреса для указанного областного кода для приема факсов (если есть необходимость в адресе)
		/// </summary>
		public static ApiResult ValidateAddressForFaxInNumber(int area_code_id, string name, string company, string address1, string zip, string city, string country_code) {
			// All seven fields are added even when empty or null; nothing is checked here before
			// the call.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("area_code_id", area_code_id);
			param.Add("name", name);
			param.Add("company", company);
			param.Add("address1", address1);
			param.Add("zip", zip);
			param.Add("city", city);
			param.Add("country_code", country_code);

			var res = ApiClient.StaticApiCall("Shopping/ValidateAddressForFaxInNumber", param, false);
			return res;
		}

		/// <summary>
		/// [DEBUG] add credit to current user
		/// </summary>
		public static ApiResult AddCreditToSandboxUser(double amount, string reason) {
			// amount is boxed as a double, so a fractional value such as 2.5 is not rounded on
			// this side.
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("amount", amount);
			param.Add("reason", reason);

			var res = ApiClient.StaticApiCall("Shopping/AddCreditToSandboxUser", param, false);
			return res;
		}

		public static ApiResult RedeemCreditVoucher(string vouchercode) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("vouchercode", vouchercode);

			var res = ApiClient.StaticApiCall("Shopping/RedeemCreditVoucher", param, false);
			return res;
		}

		/// <summary>
		/// ip_address is passed as a plain string without parsing, so its format is not checked
		/// here.
		/// </summary>
		public static ApiResult GetNearestFaxInNumber(string ip_address) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("ip_address", ip_address);

			var res = ApiClient.StaticApiCall("Shopping/GetNearestFaxInNumber", param, true);
			return res;
		}
	}
}
