/*
 * Parameter keys of the test behaviour tree: the held arrow key (an InputMoveParam) and the hero's
 * jump state (an InputJumpParam).
 */
public enum TestTreeParameters
{
    InputMove,
    HeroState
}
