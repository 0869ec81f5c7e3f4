/*
 * Wraps the server's UrlShortener endpoints. ShortenUrl and GetLongUrl each send one string under
 * its own key, pass true as the last StaticApiCall argument, and return the ApiResult unchecked.
 */
using System;
using System.Collections.Generic;
using WeltaLin;

namespace fax.Api {
	public class UrlShortenerApi {
		public ApiResult ShortenUrl(string longurl) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("longurl", longurl);

			var res = ApiClient.StaticApiCall("UrlShortener/ShortenUrl", param, true);
			return res;
		}


		public ApiResult GetLongUrl(string shorturl) {
			var param = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
			param.Add("shorturl", shorturl);

			var res = ApiClient.StaticApiCall("UrlShortener/GetLongUrl", param, true);
			return res;
		}
	}
}
