/*
 * Names the strategies an AI can follow; None is the default zero value.
 */
namespace AI {
    public enum Plan {
        None,
        Rush,
        Steamroller,
        SearchAndDestroy,
        Wall,
        Tech,
        Deception,
        Territory
    };
}
