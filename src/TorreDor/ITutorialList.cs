namespace TorreDor
{
    public interface ITutorialList : IUpdateable
    {
        ITutorial GetTutorial(string levelName);
    }
}
