using TorreDor;

public interface ITreasureBoxConstants : IUpdateable
{
}
