/*
 * Declares a request-parameter interface and the delegate signature for failed API call events.
 */
using System.Collections.Generic;

namespace WeltaLin {
	public interface IApiCallParam{
		List<string> GetValues();
		string GetRequestString(string key);
	}
	public delegate void ApiCallFailed(object sender, FailedApiCallEventArgs e);
}
