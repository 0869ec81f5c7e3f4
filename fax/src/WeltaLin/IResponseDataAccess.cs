/*
 * Read-only contract over an API response: nested responses, lists, and typed attributes that fall
 * back to a given default.
 */
using System;

namespace WeltaLin {
	public interface IResponseDataAccess{
		ApiResponse Get(string name);
		/// <summary>
		/// The type of defValue (string, int or DateTime) selects the overload and so the type of
		/// the returned attribute.
		/// </summary>
		string Get(string attributeName, string defValue);
		int Get(string attributeName, int defValue);
		DateTime Get(string attributeName, DateTime defValue);
		ApiList GetList(string name);
		ApiResponse this[string name] { get; }
		string this[string name, string attrName] { get; }
	}
}
