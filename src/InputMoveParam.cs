/*
 * Direction stored under TestTreeParameters.InputMove while an arrow key is held.
 */
public enum InputMoveParam
{
    Up,
    Down,
    Left,
    Right
}
