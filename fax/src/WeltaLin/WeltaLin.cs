/*
 * Declares a log-message callback and a parameter interface with the same members as IApiCallParam
 * but a separate type.
 */
using System;
using System.Collections.Generic;

namespace WeltaLin {
	public delegate void WeltaLinLogHandler(String message);
	public interface IParamExtraction{
		List<string> GetValues();
		string GetRequestString(string key);
	}
}
