/*
 * Contract for the continuous login bonus config, read from JSON by Update.
 */
using TorreDor;

public interface IContinousLoginBonusConfig : IUpdateable
{
}
