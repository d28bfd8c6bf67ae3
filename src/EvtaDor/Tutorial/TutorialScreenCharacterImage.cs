/*
 * Lists three tutorial character images; size is 3, the count before it.
 */
namespace EvtaDor.Tutorial {
    public enum TutorialScreenCharacterImage
    {
        woman,
        woman_scared,
        bandit,
        size
    }
}
