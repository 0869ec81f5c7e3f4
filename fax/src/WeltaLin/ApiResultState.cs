/*
 * Three possible outcomes of an API call; Success is first, so default(ApiResultState) is Success.
 */
namespace WeltaLin{
	public enum ApiResultState{
		Success,
		Warning,
		Failure
	}
}
