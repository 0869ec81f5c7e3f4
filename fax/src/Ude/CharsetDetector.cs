/*
 * Enums for charset detection: input kind, prober state, and confidence levels with fixed values 0
 * to 3.
 */
namespace Ude
{
	internal enum InputState
	{
		PureASCII,
		EscASCII,
		Highbyte
	};

	public enum ProbingState
	{
		Detecting,
		FoundIt,
		NotMe
	};

	public enum DetectionConfidence
	{
		NoAnswerYet = 0,
		BestAnswer = 1,
		SureAnswer = 2,
		NoAnswerMatch = 3
	};
}
