using TorreDor;

public interface IContinousLoginBonusConfig : IUpdateable
{
}
