/*
 * Contract for the treasure box constants, read from JSON by Update.
 */
using TorreDor;

public interface ITreasureBoxConstants : IUpdateable
{
}
