/*
 * Declares TutorialStep, which inherits UserHelperStateMachine unchanged and adds no members.
 */
namespace EvtaDor.Tutorial
{
	public class TutorialStep : UserHelperStateMachine
	{
	}
}
