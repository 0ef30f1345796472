/*
 * Defines five named states for a current challenge attempt.
 */
namespace RenriTec.Controllers
{
	public enum ChallengeAttemptState
	{
		NoCurrentChallengeAttempt,
		NotSameChallenge,
		NotYetStarted,
		Running,
		Resumable,
	}
}
